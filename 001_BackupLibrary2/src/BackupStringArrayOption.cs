using System;

namespace BackupLibrary2
{
    /// <summary>
    /// Handles a a backup option where data is a string[].
    /// </summary>
    public class BackupStringArrayOption : BackupOption
    {
        public BackupStringArrayOption(string inName, Object inData) : base(inName, inData)
        {
            name = inName;
            // The cast throws InvalidCastException when the data is not a string[].
            data = (string[])inData;
        }

        public override string NAME
        {
            get
            {
                return name;
            }
        }

        public override Object DATA
        {
            get
            {
                return data;
            }
        }
    }
}
