/*
 * Formats exceptions, booleans, arrays, lists and models as text, and every overload ends in
 * log(string). That method's body returns at once, so none of the text is written anywhere. Count
 * logs a shared static counter and then increments it.
 */
using System;
using System.Collections.Generic;
using dordanix.Models;

namespace dordanix.Services
{
    public static class DebugService
    {
        public static int counter = 0;
        public static void Count() 
        {
            log(counter.ToString());
            counter++;
        }

        public static void log(Exception e) 
        {
            // When there is no inner exception, the ?. yields null, which concatenates as empty
            // text.
            log(e.Message + " " + e.InnerException?.ToString());
        }

        public static void log(Boolean boolean) 
        {
            if (boolean)
            {
                log("true");
            }
            else 
            {
                log("false");
            }
        }

        public static void log(List<string[]> list)
        {
            foreach (var item in list)
            {
                log(item);
            }
        }
        public static void log(string[] array)
        {
            String res = "";
            int i = 0;
            foreach (var item in array)
            {
                // Entries are numbered from zero: ["a","b"] becomes "0) a 1) b ".
                res = res + i.ToString() + ") " + item + " ";
                i++;
            }
            log(res);
        }
        public static void log(StringableModel model)
        {
            log(model.ToString());
        }

        public static void log(string text) 
        {
            return;
        }
        public static void log(List<String> list)
        {
            string res = "";
            int i = 0;
            foreach (var item in list)
            {
                res = res + i.ToString() + ") " + item + " ";
                i++;
            }
            log(res);
        }
        public static void log(List<List<String>> list)
        {
            string res = "";
            foreach (var lis in list)
            {
                foreach (var item in lis)
                {
                    // Each inner list becomes one line of space-prefixed items.
                    res = res + " " + item;
                }
                res = res + "\n";
            }
            log(res);
        }
    }
}
