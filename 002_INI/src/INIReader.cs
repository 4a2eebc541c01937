/*
 * Reads text in the layout INIWriter produces and turns it into a VariableList, taking its input
 * from either a file path or a supplied stream. ReadFile reads one character at a time. A '!'
 * starts a comment line, and a comment with the creator phrase sets progName. A '<' starts a tag
 * line, and every tag other than the file's opening and closing tags is handed to ReadVar. ReadVar
 * reads that variable's value lines from the same shared fileReader, up to its "</>" closer.
 * GetVar, GetVarNames and GetProgName only return useful data after ReadFile has run.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace INI
{
    public class INIReader
    {
        private StreamReader fileReader;
        private VariableList varList;
        public VariableList Variables { get { return varList; } }
        private string iniFile;
        private bool StreamProvided = false;
        Stream givenStream;
        private string progName;
        public INIReader(string file)
        {
            // Stores a character-by-character copy of the path; ReadFile opens it later, not here.
            iniFile = new string(file.ToCharArray());
            varList = new VariableList();
        }
        public INIReader(Stream inStream)
        {
            StreamProvided = true;
            givenStream = inStream;
            varList = new VariableList();
        }

        public string GetProgName()
        {
            return progName;
        }

        public void  ReadFile()
        {
            // The flag set by whichever constructor ran decides whether a file is opened or the
            // given stream is wrapped.
            if (!StreamProvided)
                fileReader = new StreamReader(iniFile);
            else
                fileReader = new StreamReader(givenStream);
            try
            {
                // The first character is read before the loop; each pass dispatches on it and
                // reads the next one at the bottom. Characters other than '!' and '<' are skipped
                // one at a time.
                int r = fileReader.Read();

                while (!fileReader.EndOfStream)
                {
                    string inInt;
                    switch ((char)r)
                    {
                        case '!':
                            // ReadLine returns the rest of the line after the '!', so the phrase
                            // is matched without its marker. For "!This INIFile was created by
                            // App." progName becomes "App.", keeping the period the writer
                            // appends.
                            inInt = fileReader.ReadLine();
                            if (inInt.StartsWith("This INIFile was created by "))
                                progName = inInt.Substring("This INIFile was created by ".Length);
                            break;
                        case '<':
                            inInt = fileReader.ReadLine();
                            // The '<' was already consumed, so it is prepended again before
                            // comparing whole tags. A header "<Port String>" leaves inInt as "Port
                            // String>", which goes to ReadVar.
                            if (((char)r).ToString() + inInt != "<IniFile>" && ((char)r).ToString() + inInt != "</IniFIle>" && ((char)r).ToString() + inInt != "</>")
                            {
                                ReadVar(inInt);
                            }

                            break;
                    }

                    r = fileReader.Read();
                }
            }
            finally
            {
                // Runs even when parsing throws. Closing the StreamReader also closes a stream
                // that was passed in.
                fileReader.Close();
            }
        }
        /// <summary>
        /// Receives the header without its '&lt;'. For "Port String&gt;", name is the text before
        /// the first space ("Port") and type is the text between that space and '&gt;' ("String").
        /// A header with no space or no '&gt;' makes Remove throw ArgumentOutOfRangeException.
        /// </summary>
        private void ReadVar(string varHeader)
        {
            string name,inData,type = VariableType.None.ToString();

            type = varHeader;
            name = type.Remove(type.IndexOf(" "));
            type = type.Substring(type.IndexOf(" ") + 1);
            type = type.Remove(type.IndexOf(">"));

            // An unrecognised type reads nothing here, so its value lines are then scanned
            // character by character by ReadFile.
            switch (type)
            {
                case "String":
                    {
                        inData = fileReader.ReadLine();
                        Variable data = new StringVar(name);
                        data.Add(inData);
                        varList.Add(data);
                        // Discards the "</>" closer after the single value line, so the next
                        // character ReadFile reads starts a new line.
                        fileReader.ReadLine();
                    }
                    break;
                case "StringArray":
                    {
                        List<string> varData = new List<string>();
                        inData = fileReader.ReadLine();
                        Variable data = new StringArrayVar(name);
                        // Reads value lines until the closer. The closer is consumed by this loop,
                        // so no extra ReadLine follows. Each line loses its first and last
                        // character, turning "[a]" into "a".
                        while (inData != "</>")
                        {
                            inData = inData.Substring(1);
                            inData = inData.Remove(inData.Length - 1);
                            varData.Add(inData);
                            inData = fileReader.ReadLine();
                        }
                        string[] sData = new string[varData.Count];
                        for (int i = 0; i < varData.Count; i++)
                        {
                            sData[i] = varData[i];
                        }
                        data.Add(sData);
                        varList.Add(data);
                        break;
                    }
                case "Bool":
                    {
                        inData = fileReader.ReadLine();
                        Variable data = new BoolVar(name);
                        // Passes the raw text, such as "True", which BoolVar.Add converts with
                        // Convert.ToBoolean.
                        data.Add(inData);
                        varList.Add(data);
                        fileReader.ReadLine();
                        break;
                    }
                case "List":
                    {
                        List<string> varData = new List<string>();
                        inData = fileReader.ReadLine();
                        Variable data = new ListVar(name);
                        while (inData != "</>")
                        {
                            inData = inData.Substring(1);
                            inData = inData.Remove(inData.Length - 1);
                            varData.Add(inData);
                            inData = fileReader.ReadLine();
                        }
                        // Stores the collected List itself, unlike the array case, which copies it
                        // into a string[].
                        data.Add(varData);
                        varList.Add(data);
                        break;
                    }
            }

        }

        /// <summary>
        /// Returns the stored value as an object, or null when no variable has that name; with
        /// duplicate names, the first one read wins.
        /// </summary>
        public object GetVar(string varName)
        {
            if (varList.FindVar(varName))
            {
                Variable tempVar = varList.GetVar(varName);
                return tempVar.Get();
            }
            else
                return null;
        }
        /// <summary>
        /// Lists the names in the order they were read, including any duplicates.
        /// </summary>
        public List<string> GetVarNames()
        {
            List<string> output = new List<string>();
            foreach (Variable i in varList)
            {
                output.Add(i.Name);
            }
            return output;
        }
    }
}
