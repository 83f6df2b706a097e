using System.Collections.Generic;
using dordanix.Tools;

namespace dordanix.Models.ResponseModels
{
    /// <summary>
    /// Response whose extraction paths are supplied by the caller.
    /// </summary>
    class ExplicitResponse : ResponseModel
    {
        public ExplicitResponse(List<string> ask_data_paths)
        {
            this.data_paths = ask_data_paths;
        }
        
    }
}
