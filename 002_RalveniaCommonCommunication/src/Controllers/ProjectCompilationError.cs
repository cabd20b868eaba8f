/*
 * Turns the text response of a project compile into error records. Each nonblank line that
 * contains no success marker becomes one record. It is parsed as file:line:(code):message when
 * possible; otherwise the whole line is kept as the message, with an empty file and zero for line
 * and code.
 */
namespace Ralvenia.Common.Communication.Controllers
{
	using Core.Util;

	using System;
	using System.Collections.Generic;
	using System.Linq;

	public class ProjectCompilationError
	{
		/// <summary>
		/// Splits at the first slash only: "proj/dir/a.gpl" gives project "proj" and file
		/// "dir/a.gpl". With no slash or a leading slash, project stays null and file is the input.
		/// </summary>
		public static void GetFileDetails(string fileName, out string project, out string file)
		{
			project = null;

			file = fileName;

			if (!string.IsNullOrEmpty(fileName))
			{
				var idx = fileName.IndexOf("/");
				if (idx > 0)
				{
					project = fileName.Substring(0, idx);
					file = fileName.Substring(idx + 1);
				}
			}
		}

		internal static ProjectCompilationError[] ParseResults(string projectName, string response)
		{
			var exclusions = new List<string> { "compiler pass", "Compile successful" };
			var compilationErrors = new List<ProjectCompilationError>();

			// Splits on line feed (character 10); the Trim below also strips a trailing carriage
			// return.
			var lines = response.Split(Convert.ToChar(10));

			for (var lineIdx = 0; lineIdx < lines.Length; lineIdx++)
			{
				var text = lines[lineIdx].Trim();
				// Exclusion matching is a case-sensitive substring search.
				if (!string.IsNullOrEmpty(text) && !exclusions.Any(ti => text.Contains(ti)))
				{
					var parsedError = ProjectCompilationError.GetErrorWithCode(projectName, text);
					if (parsedError == null)
						parsedError = ProjectCompilationError.GetErrorWithNoCode(projectName, text);
					
					if (parsedError != null)
						compilationErrors.Add(parsedError);
				}
			}
			return compilationErrors.ToArray();
		}

		private static ProjectCompilationError GetErrorWithCode(string projectName, string text)
		{
			if (StringUtils.InStr(text, ":(") < 0)
				return null;

			var sple = text.Split(':');
			if (sple.Length < 4)
				return null;

			var codeText = sple[2];
			if (codeText.StartsWith("("))
				codeText = codeText.Substring(1);
			if (codeText.EndsWith(")"))
				codeText = codeText.Substring(0, codeText.Length - 1);

			int lineReference;
			// Unparseable line or code text leaves 0, since the TryParse results are not checked.
			int.TryParse(sple[1], out lineReference);
			
			int messageCode;
			int.TryParse(codeText, out messageCode);

			return new ProjectCompilationError(projectName, sple[0], lineReference, messageCode, sple[3].Trim());
		}

		private static ProjectCompilationError GetErrorWithNoCode(string projectName, string text)
		{
			return new ProjectCompilationError(projectName, string.Empty, 0, 0, text.Trim());
		}

		public string File { get; private set; }
		public string Project { get; private set; }
		public int Line { get; private set; }
		public int ErrorCode { get; private set; }
		public string Message { get; private set; }

		public ProjectCompilationError(string project, string file, int line, int errorCode, string message)
		{
			this.Project = project;
			this.File = file;
			this.Line = line;
			this.ErrorCode = errorCode;
			this.Message = message;
		}
	}
}
