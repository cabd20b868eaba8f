/*
 * Supplies a fixed Visual Basic source sample through the IExampleTextProvider interface, so a
 * caller asking for example text gets VB code. The property getter builds nothing and reads no
 * state; it returns the same string literal on every call, and no order of calls is needed.
 */
using ActiproSoftware.Text;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.VB.Implementation
{
    /// <summary>
    /// Has no fields or constructor logic, so every instance returns identical text and instances
    /// can be swapped freely.
    /// </summary>
    public class VBExampleTextProvider : IExampleTextProvider
    {
        /// <summary>
        /// Read-only property; there is no setter, so the sample can only be changed by editing the
        /// literal below.
        /// </summary>
        public string ExampleText
        {
            get
            {
                // This is a verbatim string, so each doubled quote becomes a single quote in the
                // returned text (""args"" comes out as "args"), and line breaks and tab
                // indentation are kept exactly as typed. Any quote added to the sample must be
                // doubled, or the literal ends early. The sample program fills a list with 0 to
                // 24, draws 5 distinct numbers, and splits the 25 values into 5 winning and 20
                // losing. It also shows imports aliases, XML doc comments, lambdas, generics and a
                // nested class.
                return (@"Imports System
Imports System.Linq
Imports Generics = System.Collections.Generic

Imports System.Diagnostics
Imports Int32List = Generics.List(Of Integer)

Namespace SyntaxEditorDemo

	''' <summary>
	''' Represents the main program class, which contains the entry point of the application.
	''' </summary>
	Public Class Program

		''' <summary>
		''' The main entry point of the application.
		''' </summary>
		''' <param name=""args"">The arguments.</param>
		Public Shared Sub Main(ByVal args() As String)

			' Build list of all possible numbers
			Dim allNumbers = New Generics.List(Of Integer)()
			For i As Integer = 0 To 24
				allNumbers.Add(i)
			Next i

			' Pick 5 random winning numbers
			Dim random = New Random()
			Dim randomNumbers = New Int32List()
			Do While randomNumbers.Count < 5
				Dim j As Integer = random.Next(25)
				If Not randomNumbers.Contains(j) Then
					randomNumbers.Add(j)
				End If
			Loop

			' Get lists of the winning and losing numbers
			Dim winningNumbers = randomNumbers.OrderBy(Function(i) i).ToList()
			Dim losingNumbers = allNumbers.Where(Function(i) (Not randomNumbers.Contains(i))).ToList()

			' Sanity check
			Debug.Assert(winningNumbers.Count + losingNumbers.Count = allNumbers.Count, ""Counts do not match"")
			For i As Integer = 0 To winningNumbers.Count - 1
				Debug.Assert((Not losingNumbers.Contains(winningNumbers(i))), String.Format(""The winning number {0} at index {1} was also a losing number"", winningNumbers(i), i))
			Next i

			' Output results
			ConsoleWriter.Write(""Winning Numbers: "")
			ConsoleWriter.Write(winningNumbers)
			ConsoleWriter.NewLine()

			ConsoleWriter.Write(""Losing Numbers: "")
			ConsoleWriter.Write(losingNumbers)
			ConsoleWriter.NewLine()

			Console.ReadKey()
		End Sub

		''' <summary>
		''' Represents a wrapper class for Console output.
		''' </summary>
		Private NotInheritable Class ConsoleWriter

			''' <summary>
			''' Writes a new-line to the <see cref=""Console""/>.
			''' </summary>
			Public Shared Sub NewLine()
				Debug.WriteLine()
			End Sub

			''' <summary>
			''' Writes the specified <paramref name=""item""/> to the <see cref=""Console""/>.
			''' </summary>
			''' <typeparam name=""T"">The type of the item.</typeparam>
			''' <param name=""item"">The item to write.</param>
			Private Shared Sub Write(Of T)(ByVal item As T)
				Debug.Write(""{0}"", item)
			End Sub

			''' <summary>
			''' Writes the specified <paramref name=""items""/> to the <see cref=""Console""/>.
			''' </summary>
			''' <typeparam name=""T"">The type of the items.</typeparam>
			''' <param name=""items"">The items to write.</param>
			Public Shared Sub Write(Of T)(ByVal items As Generics.IEnumerable(Of T))
				If items Is Nothing Then
					Return
				End If

				Dim first As Boolean = True
				For Each item As T In items
					If first Then
						first = False
					Else
						Write("", "")
					End If

					Write(item)
				Next item
			End Sub

			''' <summary>
			''' Writes the specified string to the <see cref=""Console""/>.
			''' </summary>
			''' <param name=""str"">The string to write.</param>
			Public Shared Sub Write(ByVal str As String)
				Debug.Write(str)
			End Sub

			' This syntax language implementation is part of the .NET Languages Add-on 
			' for SyntaxEditor, which is optional and sold separately from SyntaxEditor.
			
		End Class

	End Class
End Namespace
");
            }
        }
    }
}
