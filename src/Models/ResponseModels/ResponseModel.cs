using System.Collections.Generic;
using dordanix.Tools;

namespace dordanix.Models.ResponseModels
{
    /// <summary>
    /// Pulls one value from JSON for each entry of data_paths, in the same order.
    /// </summary>
    abstract class ResponseModel
    {
        protected List<string> data_paths;
        public List<string> parsed_data { get; set; }

        public List<string> load(string data)
        {
            this.parsed_data = this.getMetadata(data);
            return this.parsed_data;
        }

        /// <summary>
        /// Uses only the first path's value, dropping brackets and quotes, then splits on commas,
        /// e.g. ["a","b"] gives a and b.
        /// </summary>
        public List<string> loadAndSplit(string data)
        {
            this.parsed_data = this.getMetadata(data);
            var splitted_data = this.parsed_data[0].Replace("[", "").Replace("]", "").Replace("\"", "").Split(',');

            var response = new List<string>();
            foreach(var resp in splitted_data)
            {
                response.Add(resp);
            }
            return response;
        }

        protected List<string> getMetadata(string data)
        {
            data = this.formatDataForParsing(data);

            List<string> splitted_data = new List<string>();
            foreach(var path in data_paths)
            {
                splitted_data.Add(JsonHandler.extractByPath(data, path));
            }

            return splitted_data;
        }

        /// <summary>
        /// Turns Key/Value pair objects into "name":value so that path lookup works; also strips
        /// tabs and newlines.
        /// </summary>
        string formatDataForParsing(string raw)
        {
            return raw.Replace("\"Key\":", "").Replace("\t", "").Replace("\n", "").Replace(",\"Value\":", ":");
        }
    }
}
