/*
 * Builds variables in memory and writes them out as text that INIReader can parse. Each Add method
 * creates a typed Variable, sets its comment and appends it to the shared varList, then returns
 * whether the Variable accepted the value. The variable is appended even when it did not.
 * WriteIniFile writes two '!' header lines and the opening tag, then each variable as an optional
 * comment, a "<name Type>" header, its value lines and "</>", then the closing tag. ToString
 * renders the same body without the '!' header lines.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace INI
{
    public class INIWriter
    {
        VariableList varList;
        /// <summary>
        /// Lets callers read or swap the whole list that WriteIniFile and ToString serialise.
        /// </summary>
        public VariableList VarList
        {
            get { return varList; }
            set { varList = value; }
        }

        string iniFile;

        public INIWriter(string iniFile)
        {
            this.iniFile = new string(iniFile.ToCharArray());
            varList = new VariableList();
        }

        public bool AddStringVar(string name,string value,string comment = "")
        {
            Variable i = new StringVar(name);
            bool added = i.Add(value);
            i.Comment = comment;
            // Appended whatever Add returned, so a rejected value still leaves a named variable in
            // the output.
            varList.Add(i);
            return added;
        }

        public bool AddStringArrayVar(string name,string[] value,string comment = "")
        {
            Variable i = new StringArrayVar(name);
            bool added = i.Add(value);
            i.Comment = comment;
            varList.Add(i);
            return added;
        }

        public bool AddBoolVar(string name, bool value,string comment = "")
        {
            Variable i = new BoolVar(name);
            bool added = i.Add(value);
            i.Comment = comment;
            varList.Add(i);
            return added;
        }
        public bool AddList(string name,List<string> inList,string comment = "")
        {
            Variable i = new ListVar(name);
            bool added = i.Add(inList);
            i.Comment = comment;
            varList.Add(i);
            return added;
        }

        public void WriteIniFile(string progName)
        {
            // An empty path skips writing entirely, without raising an error.
            if (iniFile != "")
            {
                StreamWriter iniWriter = new StreamWriter(iniFile);
                try
                {
                    iniWriter.WriteLine("!INIFile Created using INI.dll written by Jordan Sample");
                    // The reader looks for exactly this phrase after the '!', and the period
                    // written here ends up in its progName.
                    iniWriter.WriteLine("!This INIFile was created by " + progName + ".");
                    iniWriter.WriteLine("<IniFile>");
                    foreach (Variable i in varList)
                    {
                        if (i.Comment != "")
                            iniWriter.WriteLine("!" +i.Comment);
                        iniWriter.WriteLine("<" + i.Name + " " + i.Type + ">");
                        // An empty array or list writes no value line, so "</>" directly follows
                        // the header and the reader's loop ends at once. A string always gets its
                        // line, even an empty one, because the reader takes exactly one value line
                        // before the closer.
                        if (i.OutputString() != "" || i.Type == VariableType.String)
                            iniWriter.WriteLine(i.OutputString());
                        iniWriter.WriteLine("</>");
                    }
                    iniWriter.WriteLine("</IniFIle>");
                }
                finally
                {
                    iniWriter.Close();
                }
            }
        }

        public override string ToString()
        {
            string output ="<IniFile>\n";
            foreach(Variable i in varList)
            {
                if (i.Comment != "")
                    output += "!" + i.Comment + "\n";
                output += "<" + i.Name + " " + i.Type + ">\n";
                output += i.OutputString();
                // Guarantees the "</>" closer starts on its own line whether or not OutputString
                // ended with a newline; an empty string gets its own empty line, as in WriteIniFile.
                if (!output.EndsWith("\n") || (i.Type == VariableType.String && i.OutputString() == ""))
                    output += "\n";
                output += "</>\n";
            }
            output += "</IniFIle>";
            return output;
        }

    }
}
