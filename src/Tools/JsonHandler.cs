using System;
using System.Collections.Generic;

namespace dordanix.Tools {
    /// <summary>
    /// Builds and reads JSON-like text with plain string handling. Parameter values are escaped,
    /// so quotes, backslashes and line breaks inside the input stay inside their string.
    /// </summary>
    public static class JsonHandler {

        /// <summary>
        /// Produces an array with one {"Key", "Value"} object per tuple and one per line. Every
        /// entry except the last gets a trailing comma.
        /// </summary>
        public static string jsonBuildParameters(List<string[]> tuple_list) {
            string json = "[";
            foreach (var tuple in tuple_list) {
                string comma = "";
                if (tuple_list.IndexOf(tuple) != tuple_list.Count - 1) { comma = ","; }
                json += @"{""Key"": """ + tuple[0] + @""" , ""Value"": """ + jsonEscape(tuple[1]) + @"""}" + comma + "\n";
            }
            json += "]";
            return json;
        }

        /// <summary>
        /// The text as it stands inside a JSON string: quote and backslash escaped, control
        /// characters as \u escapes. Null gives "".
        /// </summary>
        private static string jsonEscape(string value) {
            string escaped = "";
            foreach (char c in value ?? "") {
                if (c == '"' || c == '\\') { escaped += "\\" + c; }
                else if (c < ' ') { escaped += "\\u" + ((int)c).ToString("x4"); }
                else { escaped += c; }
            }
            return escaped;
        }

        /// <summary>
        /// One member per tuple, for example ["a","1"] becomes "a" : "1". A value starting with {
        /// or [ is left unquoted so that nested JSON embeds. An empty value string throws from
        /// Substring.
        /// </summary>
        public static string jsonBuild(List<string[]> tuple_list) {
            string json = "{ ";

            foreach (var tuple in tuple_list)
            {
                string comma = "";
                string quota = @"""";
                if (tuple_list.IndexOf(tuple) != tuple_list.Count - 1) { comma = ","; }
                if (tuple[1].Substring(0, 1) == "{" || tuple[1].Substring(0, 1) == "[") { quota = ""; }
                json += @""""+tuple[0] + @""""+ @" : "+quota+tuple[1]+quota + comma + "\n";
            }
            json += "}";
            return json;
        }

        /// <summary>
        /// Path segments are separated by "__", so "data__items" reads data and then items inside
        /// it. At most 100 segments are used.
        /// </summary>
        public static string extractByPath(string json_string, string json_path) {
            string[] separators = { "__" };
            foreach (string key in json_path.Split(separators, 100, StringSplitOptions.RemoveEmptyEntries)) {
                json_string = extractValueForKey(json_string, key);
            }
            return json_string;
        }

        /// <summary>
        /// Splits rows on "],[" and cells on commas. A quoted cell that contains commas is rejoined
        /// through tmp_accumulator. Quotes stay in the cells. Empty pieces are dropped before
        /// Substring sees them. Exactly "[]" gives an empty list.
        /// </summary>
        public static List<List<string>> jsonRawListToListListString(string json_list) {
            List<List<string>> list = new List<List<string>>();

            if (json_list == "[]") {
                return list;
            }

            string[] row_separators = { "],[",  };
            string[] cell_separators = { ",",  };
            foreach (string row in json_list.Split(row_separators, StringSplitOptions.RemoveEmptyEntries)) {
                string[] cells = row.Trim('[', ']').Split(cell_separators, StringSplitOptions.RemoveEmptyEntries);
                var split_text = new List<string>();
                string tmp_accumulator = "";
                foreach (string cell in cells) {
                    // A space after a comma between cells is not part of the next cell; inside a
                    // quoted cell that holds commas it is.
                    string value = tmp_accumulator.Length == 0 ? cell.TrimStart() : cell;
                    //if true one block normal
                    if (value.Substring(0, 1) == "\"" && value.Substring(value.Length - 1, 1) == "\"" && tmp_accumulator.Length == 0) {
                        split_text.Add(value);
                    }
                    if(value.Substring(0, 1) != "\"" && value.Substring(value.Length - 1, 1) != "\"" && tmp_accumulator.Length == 0) {
                        split_text.Add(value);
                    }

                    if ((value.Substring(0, 1) == "\"" && value.Substring(value.Length - 1, 1) != "\"")||tmp_accumulator.Length!=0) {
                        tmp_accumulator += value+",";
                    }
                    if ( value.Substring(0, 1) != "\"" && value.Substring(value.Length - 1, 1) == "\"") {
                        split_text.Add(tmp_accumulator.Substring(0,tmp_accumulator.Length-1));
                        tmp_accumulator = "";
                    }
                    
                }
                list.Add(split_text);
            }

            return list;
        }

        /// <summary>
        /// Finds the key text anywhere in the string, then the next ':'. A value that opens with {
        /// or [ is returned as the whole balanced block. Otherwise the characters up to the next
        /// comma are returned, including quotes and spaces. A key not in the string gives "".
        /// </summary>
        private static string extractValueForKey(string searched, string key) {
            int i = 0;
            string value = "";

            if (searched.IndexOf(key, StringComparison.Ordinal) < 0) { return value; }
            i = moveIndexToNextMatchFor(searched, key, i);
            i = moveIndexToNextMatchFor(searched, ":", i)+1;

            if (checkNextCharIs(searched, "{", i)) {
                i = moveIndexToNextMatchFor(searched, "{", i)+1;
                return tryParseByEnclosureElement(searched, i, "{", "}");
            }
            if (checkNextCharIs(searched, "[", i)) {
                i = moveIndexToNextMatchFor(searched, "[", i)+1;
                return tryParseByEnclosureElement(searched, i, "[", "]");
            }

            while (i < searched.Length && searched.Substring(i, 1) != ",") {
                value += searched[i];
                i++;
            }
            return value;
        }

        private static string tryParseByEnclosureElement(string searched, int index, string encl_a, string encl_b) {
            string sub_str = encl_a;
            // The counter starts at 1 because the opening character was already consumed. Brackets
            // inside strings are counted too.
            for (int counter = 1 ; index < searched.Length && counter !=0; index++) {
                if (searched.Substring(index, 1) == encl_a) { counter ++; }
                if (searched.Substring(index, 1) == encl_b) { counter --; }
                sub_str += searched[index];
            }
            return sub_str;
        }

        private static Boolean checkNextCharIs(string str, string c, int i) {
            while (i < str.Length) {
                if (str.Substring(i, 1) != " ") {
                    return str.Substring(i, 1) == c;
                }
                i++;
            }
            return false;
        }

        /// <summary>
        /// Returns the first match at or after i, or i itself when there is none. Callers cannot
        /// tell a miss from a match at i.
        /// </summary>
        private static int moveIndexToNextMatchFor(string str, string match, int i) {
            int start = i;
            while (i+match.Length < str.Length) {
                if(str.Substring(i,match.Length)== match) {
                    return i;
                }
                i++;
            }
            return start;
        }
    }
}
