using System.Collections.Generic;

namespace QuantumSystem.Insight.Core.DataSource.Config
{
    /// <summary>
    /// A folder's configuration: the names of its sub folders.
    /// </summary>
    public class FolderConfig
    {
        private List<string> _subFolders = new List<string>();

        public List<string> SubFolders
        {
            get { return _subFolders; }
        }
    }
}
