using System.Collections.Generic;
using dordanix.Tools;

namespace dordanix.Models.ResponseModels
{
    /// <summary>
    /// Reads the single Results__Main path, so load returns one element.
    /// </summary>
    class SimpleResponse : ResponseModel
    {
        public SimpleResponse()
        {
            this.data_paths = new List<string>()
            {
                "Results__Main"
            };
        }
    }
}
