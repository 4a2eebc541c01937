/*
 * Models one named, typed value per object. The abstract Variable holds the name, a VariableType
 * tag and a comment. Each subclass stores its own data and implements four methods: OutputString
 * gives the text written between header and closer, Add sets the value, Update renames and
 * replaces it, and Get returns it. VariableList is both the collection and its own enumerator, so
 * every foreach over one list shares a single position field.
 */
using System.Collections;
using System.Collections.Generic;
using System;

namespace INI
{
    public enum VariableType { String, StringArray, List, Bool, None }
    public class ListVar : Variable
    {
        List<string> data;
        public ListVar(string newName) : base(newName)
        {
            type = VariableType.List;
        }
        /// <summary>
        /// Wraps each item in brackets and joins them with newlines, with no trailing newline:
        /// ["a","b"] gives "[a]\n[b]", and an empty list gives "".
        /// </summary>
        public override string OutputString()
        {
            string output = "";
            foreach(string i in data)
            {
                if (output != "")
                    output += "\n[" + i + "]";
                else
                    output = "[" + i + "]";
            }
            return output;
        }

        public override bool Add(object item)
        {
            // Unlike the other Add methods, this always replaces the data and returns true. It
            // stores the caller's list reference.
            data = (List<string>)item;
            return true;
        }

        public override void Update(string inName, object inValue)
        {
            name = inName;
            data = (List<string>)inValue;
        }

        public override object Get()
        {
            return data;
        }
    }

    public class BoolVar : Variable
    {
        bool data = false;
        /// <summary>
        /// Tracks whether Add has run, since false cannot tell an unset value from a stored false.
        /// </summary>
        bool set = false;

        public BoolVar(string newName) : base(newName)
        {
            type = VariableType.Bool;
        }
        public override string OutputString()
        {
            return data.ToString();
        }

        public override bool Add(object item)
        {
            if (!set)
            {
                // Convert.ToBoolean accepts a bool or text such as "True" or "false" in any case;
                // other text throws FormatException.
                data = System.Convert.ToBoolean(item);
                set = true;
                return true;
            }
            else return false;
        }
        public override void Update(string inName,object inValue)
        {
            name = inName;
            // Replaces the value directly and leaves the set flag unchanged.
            data = (bool)inValue;
        }
        public override object Get()
        {
            return data;
        }
        
    }

    public class StringArrayVar : Variable
    {
        string[] data;

        public StringArrayVar(string newName) : base(newName)
        {
            type = VariableType.StringArray;
        }
        public override string OutputString()
        {
            string output = "";
            foreach (string i in data)
            {
                if (output != "")
                    output += "\n[" + i + "]";
                else
                    output = "[" + i + "]";
            }
            return output;
        }

        public override bool Add(object item)
        {
            // Accepts a value only while none is stored; a second Add returns false and keeps the
            // first array.
            if (data == null)
            {
                data = (string[])item;
                return true;
            }

            else return false;
        }
        public override void Update(string inName,object inValue)
        {
            name = inName;
            data = (string[])inValue;
        }
        public override object Get()
        {
            return data;
        }
    }

    public class StringVar : Variable
    {
        string data = "";
        public StringVar(string newName) : base(newName)
        {
            type = VariableType.String;
        }
        public override string OutputString()
        {
            return data;
        }

        public override bool Add(object item)
        {
            // Empty text counts as unset, so adding "" leaves the variable open to a later Add.
            if (data == "")
            {
                data = (string)item;
                return true;
            }

            else return false;
        }
        public override void Update(string inName,object inValue)
        {
            name = inName;
            data = (string)inValue;
        }
        public override object Get()
        {
            return data;
        }

    }


    public abstract class Variable
    {
        protected string name;
        protected VariableType type;
        protected string comment = "";
        public Variable(string name)
        {
            // Copies the characters of the given name into the field.
            this.name = new string(name.ToCharArray());
        }
        public VariableType Type { get { return type; } }
        public string Comment { get { return comment; } set { comment = value; } }
       
        public string Name { get { return name; } }
        public override string ToString()
        {
            return "name: " + name + " Type:" + type.ToString();
        }
        public abstract string OutputString();

        public abstract bool Add(object item);
        public abstract void Update(string inName, object inValue);
        public abstract object Get();

    }

    public class VariableList : IEnumerable, IEnumerator
    {
        List<Variable> varList;
        public int Count { get { return varList.Count; } }
        public VariableList()
        {
            varList = new List<Variable>();
        }

        private int position = -1;
        /// <summary>
        /// Resets the shared cursor and returns the list itself, so two enumerations running at the
        /// same time move one position between them.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            position = -1;
            return (IEnumerator)this;
        }
        public Variable GetAt(int index)
        {
            return varList[index];
        }
        public bool MoveNext()
        {
            position++;
            // Advances first, so the first call moves from -1 to index 0.
            return (position < varList.Count);
        }
        public void Reset()
        {
            position = -1;
        }
        public object Current
        {
            get
            {
                // Reading this before MoveNext, or after it returns false, indexes outside the
                // list and throws.
                return varList[position];
            }
        }
        public void Add(Variable inVar)
        {
            varList.Add(inVar);
        }
        public bool FindVar(string varName)
        {
            bool Found = false;
            foreach (Variable i in varList)
            {
                if (i.Name == varName)
                {
                    Found = true;
                    break;
                }
            }
            return Found;
        }
        /// <summary>
        /// Returns the first variable with a matching name and throws when there is none.
        /// INIReader.GetVar calls FindVar first to avoid that exception.
        /// </summary>
        public Variable GetVar(string varName)
        {
            Variable foundVar =null;
            bool Found = false;
            foreach (Variable i in varList)
            {
                if (i.Name == varName)
                {
                    foundVar = i;
                    Found = true;
                    break;
                }
            }
            if (Found)
                return foundVar;
            else
                throw new Exception("Variable Not Found");

        }
    }
}
