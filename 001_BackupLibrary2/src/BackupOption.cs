using System;
using System.Collections.Generic;

namespace BackupLibrary2
{
	/// <summary>
	/// Description of BackupOption.
	/// </summary>
	public class BackupOption
	{
		protected string name;
		protected object data;
		
		/// <summary>
		/// This base constructor stores nothing. Name and data are filled in only by the subclass
		/// constructors, so a plain BackupOption returns null for both.
		/// </summary>
		public BackupOption(string inName, object inData)
		{
		}//END Constructor
		
		/// <summary>
		/// Get name of the option
		/// </summary>
		public virtual string NAME
		{ 	
			get{return name;}
		}//END NAME
		
		/// <summary>
		/// Get data for option
		/// </summary>
		public virtual object DATA
		{ 	
			get{return data;}
		}//END DATA
	}//END definition BackupOption
	
	/// <summary>
	/// Description of BackupStringOption.
	/// </summary>
	public class BackupStringOption : BackupOption
	{
		
		public BackupStringOption(string inName, object inData)
			:base(inName, inData)
		{
			name = inName;
			// The cast throws InvalidCastException when inData is not a string, so a wrong type
			// fails here instead of in ProcessOptions.
			data = (string)inData;
		}//END Constructor
		
		/// <summary>
		/// Get name of the option.
		/// </summary>
		public override string NAME
		{ 	
			get{return name;}
		}//END NAME
		
		/// <summary>
		/// Get value for option.
		/// </summary>
		public override object DATA
		{ 	
			get{return data;}
		}//END DATA
		
	}//END definition BackupStringOption
	
	/// <summary>
	/// Description of BackupBooleanOption.
	/// </summary>
	public class BackupBooleanOption: BackupOption
	{
		public BackupBooleanOption(string inName, object inData)
			:base(inName, inData)
		{
			name = inName;
			// Unboxing to bool throws if inData is null or not a bool, so the option can never
			// hold null.
			data = (bool)inData;
		}//END Constructor
		
		/// <summary>
		/// Get name of the Boolean option.
		/// </summary>
		public override string NAME
		{ 	
			get{return name;}
		}//END NAME
		
		/// <summary>
		/// Get value for Boolean option.
		/// </summary>
		public override object DATA
		{ 	
			get{return data;}
		}//END DATA
		
	}//END definition BackupBooleanOption
	
	/// <summary>
	/// Description of BackupStringListOption.
	/// </summary>
	public class BackupStringListOption:BackupOption
	{
		public BackupStringListOption(string inName, object inData)
			:base(inName, inData)
		{
			name = inName;
			// A null list passes this cast. ProcessOptions later replaces a null ignore list with
			// an empty one.
			data = (List<string>)inData;
		}//END Constructor
		
		/// <summary>
		/// Get name of the List option.
		/// </summary>
		public override string NAME
		{ 	
			get{return name;}
		}//END NAME
		
		/// <summary>
		/// Get value for List option.
		/// </summary>
		public override object DATA
		{ 	
			get{return data;}
		}//END DATA
		
	}//END definition BackupStringListOption
	
		/// <summary>
	/// Description of BackupStringArrayListOption.
	/// </summary>
	public class BackupStringArrayListOption:BackupOption
	{
		public BackupStringArrayListOption(string inName, object inData)
			:base(inName, inData)
		{
			name = inName;
			// The cast checks that the data is a List<string[]>, and throws InvalidCastException
			// when it is not.
			data = (List<string[]>)inData;
		}//END Constructor
		
		/// <summary>
		/// Get name of the List option.
		/// </summary>
		public override string NAME
		{ 	
			get{return name;}
		}//END NAME
		
		/// <summary>
		/// Get value for List option.
		/// </summary>
		public override object DATA
		{ 	
			get{return data;}
		}//END DATA
		
	}//END definition BackupStringArrayListOption
}//END namespace BackupLibrary2
