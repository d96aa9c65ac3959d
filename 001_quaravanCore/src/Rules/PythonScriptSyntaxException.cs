/*
 * Carries a Python script syntax error's position as properties, and also appends it to the
 * message.
 */
using quaravan.ToolBox.Misc;
using System;

namespace quaravan.Core.Rules
{
	public class PythonScriptSyntaxException: Exception 
	{
		public int LineNumber { get; private set; }
		public int ColumnNumber { get; private set; }
		

		public PythonScriptSyntaxException(string originalMessage, int line, int column) :
			base(string.Format("Python script error: {0} [{1}:{2}]", originalMessage, line, column)) 
		{
			this.LineNumber = line;
			this.ColumnNumber = column;
		}
	}
}
