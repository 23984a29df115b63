using System;
using System.Text;
using System.Windows.Forms;

using TelveBex.Utility.Language;
using TelveBex.Engine.Context;
using TelveBex.Reporting;

namespace TelveBex.Utility
{
	/// <summary> 
	/// Serializable exception class for the Veltevia Exporter.
	/// It encapsulates internal exceptions, user message, stack trace,
	/// error, level, error numbers, log information, and 
	/// window titles.
	///
	/// No public members or public methods should use the VelteviaException as an argument, or a return value,
	/// to avoid forcing the callers of this method/member to reference this assembly.
	///
	/// If this assembly causes a problem, this is a candidate for a remote object,
	/// or an interface for a class object factory.
	/// </summary>
	[Serializable]
	public class VelteviaException : Exception
	{
		/// <summary>
		/// Resource key looked up when a shown error has no window title of its own; resolved only
		/// when ProcessError runs.
		/// </summary>
		private const string DEFAULT_TITLE_IDENTIFIER="titleVelteviaExporter";
		/// <summary>
		/// Sentinel for "no error number"; LogError writes the "Error Number" line only when the
		/// number differs from this.
		/// </summary>
		private const int NO_NUMBER=-1;

		/// <summary>
		/// Error numbers of the Errors source, given to the constructors and to GetErrorString.
		/// </summary>
		public sealed class ErrorType
		{
			public const int ERR_CANNOT_OPEN=52;
		}
	
		private Exception	_exInternalException;
		/// <summary>
		/// Constructors that take no level keep FatalError, the only level whose details are
		/// written to the event log.
		/// </summary>
		private enumErrorLevel _enErrLevel=enumErrorLevel.FatalError;
		private int _iErrorNumber;
		private string _sUserMessage;
		private string _sStackTrace;
		private string _sWindowTitle;
		private bool _bLogInformation=false;
		
		public VelteviaException(Exception ex)
		{
			InitException(ex, NO_NUMBER, string.Empty, string.Empty);
		} 
		
		public VelteviaException(Exception ex, string sWindowTitle)
		{
			InitException(ex, NO_NUMBER, string.Empty, sWindowTitle);
		} 
		
		public VelteviaException(Exception ex, string sUserMessage, string sWindowTitle)
		{
			InitException(ex, NO_NUMBER, sUserMessage, sWindowTitle);
		} 
		
		public VelteviaException(Exception ex, int iErrorNumber, string sUserMessage)
		{
			InitException (ex, iErrorNumber, sUserMessage, string.Empty);
		} 
		
		public VelteviaException(Exception ex, int iErrorNumber, string sUserMessage, string sWindowTitle)
		{
			InitException (ex, iErrorNumber, sUserMessage, sWindowTitle);
		} 
		
		/// <summary>
		/// With no inner exception, ProcessError still outputs the error only if sUserMessage is
		/// non-empty; a null message throws inside ProcessError and goes to the fallback path.
		/// </summary>
		public VelteviaException(int iErrorNumber, string sUserMessage)
		{
			// This is used when the Error Number needs to be translated into a class Error Message.
			InitException (null, iErrorNumber, sUserMessage, string.Empty);
		} 
		
		public VelteviaException(int iErrorNumber, string sUserMessage, string sWindowTitle)
		{
			// This is used when the Error Number needs to be translated into a class Error Message.
			InitException (null, iErrorNumber, sUserMessage, sWindowTitle);
		} 
		
		public VelteviaException(int iErrorNumber, string sUserMessage, enumErrorLevel enErrLevel, bool bLogInformation)
		{
			// This is used when the Error Number needs to be translated into a class Error Message.
			InitException (null, iErrorNumber, sUserMessage, enErrLevel, bLogInformation, string.Empty);
		} 

		public VelteviaException(int iErrorNumber, string sUserMessage, enumErrorLevel enErrLevel, bool bLogInformation, string sWindowTitle)
		{
			// This is used when the Error Number needs to be translated into a class Error Message.
			InitException (null, iErrorNumber, sUserMessage, enErrLevel, bLogInformation, sWindowTitle);
		} 

		public VelteviaException(string sUserMessage, enumErrorLevel enErrLevel, bool bLogInformation)
		{
			InitException (null, NO_NUMBER, sUserMessage, enErrLevel, bLogInformation, string.Empty);
		} 
		
		public VelteviaException(string sUserMessage, enumErrorLevel enErrLevel, bool bLogInformation, string sWindowTitle)
		{
			InitException (null, NO_NUMBER, sUserMessage, enErrLevel, bLogInformation, sWindowTitle);
		} 
		
		public VelteviaException(string sUserMessage, enumErrorLevel enErrLevel)
		{
			InitException (null, NO_NUMBER, sUserMessage, enErrLevel, false, string.Empty);
		} 
		
		public VelteviaException(string sUserMessage, enumErrorLevel enErrLevel, string sWindowTitle)
		{
			InitException (null, NO_NUMBER, sUserMessage, enErrLevel, false, sWindowTitle);
		} 
		
		/// <summary>
		/// Defaults to FatalError with no logging of Information, so the message is both logged and
		/// shown.
		/// </summary>
		public VelteviaException(string sUserMessage)
		{
			InitException (null, NO_NUMBER, sUserMessage, string.Empty);
		} 
		
		public VelteviaException(string sUserMessage, string sWindowTitle)
		{
			InitException (null, NO_NUMBER, sUserMessage, sWindowTitle);
		} 

		/// <summary>
		/// Outputs a fatal error message to the user.
		/// </summary>
		public static void OutputFatalErrorMessage(int iErrorNumber, string sUserMessage, string sWindowTitle, string sMessage, string sStackTrace, string sSource)
		{
			// Passes FatalError, so the details reach the event log as well as the message box and
			// the debug file.
			LogError(enumErrorLevel.FatalError, iErrorNumber, sUserMessage, sWindowTitle, sMessage, sStackTrace, sSource, true, true, false);
		} 
	
		/// <summary>
		/// Outputs a severe error message to the user.  Caller should handle exceptions.  
		/// Use VelteviaException.ProcessError() for exceptions.
		/// </summary>
		public static void OutputSevereErrorMessage(string sMessage)
		{
			LogError(enumErrorLevel.SevereError, sMessage, string.Empty);
		} 
		
		/// <summary>
		/// Outputs a severe error message to the user.  Caller should handle exceptions.  
		/// Use VelteviaException.ProcessError() for exceptions.
		/// </summary>
		public static void OutputSevereErrorMessage(string sMessage, string sWindowTitle)
		{
			LogError(enumErrorLevel.SevereError, sMessage, sWindowTitle);
		} 

		/// <summary>
		/// Outputs a warning message to the user.
		/// </summary>
		public static void OutputWarningMessage(string sMessage)
		{
			LogError(enumErrorLevel.Warning, sMessage, string.Empty);
		} 
		
		/// <summary>
		/// Outputs a warning message to the user.
		/// </summary>
		public static void OutputWarningMessage(string sMessage, string sWindowTitle)
		{
			LogError(enumErrorLevel.Warning, sMessage, sWindowTitle);
		} 
				
		/// <summary>
		/// Outputs an information message to the user.
		/// </summary>
		public static void OutputInformationMessage(string sMessage, bool bLogMessage)
		{
			LogError(enumErrorLevel.Information, sMessage, string.Empty, bLogMessage);
		}
		
		/// <summary>
		/// Outputs an information message to the user.
		/// </summary>
		public static void OutputInformationMessage(string sMessage, bool bLogMessage, string sWindowTitle)
		{
			LogError(enumErrorLevel.Information, sMessage, sWindowTitle, bLogMessage);
		}
		
		/// <summary>
		/// Outputs the error message to the user.
		/// </summary>
		public void ProcessError()
		{
			ProcessError(true);
		}

		/// <summary>
		/// Outputs the error message to the user.
		/// </summary>
		public void ProcessError(bool bUseDebugFile)
		{
			string	sInternalMsg=string.Empty;
			string	sInternalSource=string.Empty;
			// Showing is fixed to true here; TraceError is the non-showing counterpart.
			bool bShowToUser=true;
			bool bSafeProcess=false;

			try
			{
				if (_exInternalException != null || _sUserMessage.Length > 0)
				{
					if (_exInternalException != null)
					{
						sInternalMsg = _exInternalException.Message;
						sInternalSource = _exInternalException.Source;
					}
					
					// The title is resolved lazily and stored on the instance, so a later call
					// reuses it without another language lookup.
					if (bShowToUser && _sWindowTitle.Length == 0)
					{
						_sWindowTitle=GetWindowTitle(DEFAULT_TITLE_IDENTIFIER);
					}
					
					LogError(_enErrLevel, _iErrorNumber, _sUserMessage, _sWindowTitle, sInternalMsg, _sStackTrace, sInternalSource, _bLogInformation, bShowToUser, bSafeProcess, bUseDebugFile);					
				}
			}
			catch (Exception ex)
			{
				SafeProcessError(enumErrorLevel.FatalError, NO_NUMBER, string.Empty, 
				                         ex.Message, ex.StackTrace, ex.Source, true, false);
			}
		}

		/// <summary>
		/// Logs the error message without showing it to the user.
		/// </summary>
		public void TraceError()
		{
			TraceError(true);
		}

		/// <summary>
		/// Logs the error message without showing it to the user.
		/// </summary>
		public void TraceError(bool bUseDebugFile)
		{
			string	sInternalMsg=string.Empty;
			string	sInternalSource=string.Empty;
			bool bShowToUser=false;
			bool bSafeProcess=false;

			try
			{
				if (_exInternalException != null || _sUserMessage.Length > 0)
				{
					UpdateInternalStackTrace();
					
					if (_exInternalException != null)
					{
						sInternalMsg = _exInternalException.Message;
						sInternalSource = _exInternalException.Source;
					}
					LogError(_enErrLevel, _iErrorNumber, _sUserMessage, _sWindowTitle, sInternalMsg, _sStackTrace, sInternalSource, _bLogInformation, bShowToUser, bSafeProcess, bUseDebugFile);					
				}
			}
			catch (Exception ex)
			{
				SafeProcessError(enumErrorLevel.FatalError, NO_NUMBER, string.Empty, 
					ex.Message, ex.StackTrace, ex.Source, true, false);
			}
		}

		/// <summary>
		/// Gets the window title associated with the identifier.
		/// </summary>
		/// <returns>
		/// The string value of the window title.  A string.Empty is returned if 
        /// the language dll is not loaded.
		/// </returns>
		private static string GetWindowTitle(string sTitleIdentifier)
		{
			string sResult;
            
            try
			{
				// The sTitleIdentifier argument is not used; the default title key is always
				// looked up.
				sResult = GUILanguage.Instance.GetMessageString(DEFAULT_TITLE_IDENTIFIER);
			}
			catch (Exception e)
			{
				// An empty title still lets MessageBox.Show run; a failed language lookup must not
				// stop the error from being reported.
				sResult=string.Empty;
				// The language dll is not loaded yet, but we don't want to
				// throw that exception...
				SafeProcessError(enumErrorLevel.FatalError, NO_NUMBER, string.Empty, 
					             e.Message, e.StackTrace, e.Source, true, false);
			}
			
			return sResult;
		}

		/// <summary>
		/// Gets the source with the OEM replacement applied.
		/// </summary>
		/// <returns>
		/// The source string.  
		/// </returns>
		private static string GetOEMSource(string sSource)
		{
			try
			{
				VendorContext ctxVendor = new VendorContext();
				// The replacement is applied only in the OEM build, only when the source names
				// "Lornerio", and only when a non-empty replacement string is configured. Otherwise
				// the source passes through unchanged.
				if (GUIContext.OEMVersion &&
					sSource != null && sSource.IndexOf("Lornerio") != -1 &&
					ctxVendor.OEMVelteviaReplace != null &&
					ctxVendor.OEMVelteviaReplace.ToString().Length > 0)
				{
					sSource = ctxVendor.OEMVelteviaReplace;
				}
			}
			catch (Exception e)
			{
				// Reports through the safe path, so a failure here cannot recurse back into
				// GetOEMSource.
				SafeProcessError(enumErrorLevel.FatalError, NO_NUMBER, string.Empty, 
					             e.Message, e.StackTrace, string.Empty, true, false);
			}
			
			return sSource;
		}

		/// <summary>
		/// Appends the last stacktrace entry to the internal stacktrace entires.
		/// </summary>
		private void UpdateInternalStackTrace()
		{
			try
			{
				if (this.StackTrace != null && this.StackTrace.Length > 0)
				{
					// Stack frames are written with this prefix, so the last match starts the
					// outermost frame of this exception's stack. For example, a two-frame trace
					// keeps only the second frame.
					int iIndex=this.StackTrace.LastIndexOf("   at ");
					if (iIndex > -1)
					{
						string sCS=StackTrace.Substring(iIndex);
						// _sStackTrace is null when no inner exception was given; string
						// concatenation treats null as empty, so the result is just "\n" plus the
						// frame.
						_sStackTrace += "\n" + sCS;
					}
				}
			}
			catch (Exception e)
			{
				SafeProcessError(enumErrorLevel.FatalError, NO_NUMBER, string.Empty, 
					             e.Message, e.StackTrace, e.Source, true, false);
			}
		}

		/// <summary>
		/// Outputs a severe error message to the user.  Caller handles user windows title.
		/// </summary>
		private static void SafeProcessError(enumErrorLevel enErrLevel, 
											int iErrorNumber, 
											string sUserMessage, 
											string sMessage, 
											string sStackTrace, 
											string sSource, 
											bool bLogInformation,
											bool bUseDebugFile)
		{
			string	sWindowTitle=string.Empty;
			bool bShowToUser=true;
			bool bSafeProcess=true;
				
			LogError(enErrLevel, iErrorNumber, sUserMessage, 
				sWindowTitle, sMessage, sStackTrace, sSource, bLogInformation,
				bShowToUser, bSafeProcess, bUseDebugFile);
		}

		/// <summary>
		/// Initialize the INternal Exception
		/// </summary>
		private void InitException (Exception ex, int iErrorNumber, string sUserMessage, string sWindowTitle)
		{
			InitException(ex, iErrorNumber, sUserMessage, 
				enumErrorLevel.FatalError, false, sWindowTitle);
		}

		/// <summary>
		/// Initialize the INternal Exception
		/// </summary>
		private void InitException (Exception ex, int iErrorNumber, string sUserMessage, 
									enumErrorLevel	enErrLevel, bool bLogInformation, string sWindowTitle)
		{
			_iErrorNumber=iErrorNumber;
			_sUserMessage = sUserMessage;
			_enErrLevel = enErrLevel;
			_bLogInformation = bLogInformation;
			_sWindowTitle = sWindowTitle;
			
			// Without an inner exception, _sStackTrace stays null until UpdateInternalStackTrace
			// adds a frame.
			if (ex != null)
			{
				_exInternalException = ex;
				_sStackTrace=ex.StackTrace;
			}
		}
		
		/// <summary>
		/// Outputs the error message to the user.
		/// </summary>
		private static void LogError(enumErrorLevel	enErrLevel,
					string sMessage, string sWindowTitle)
		{
			LogError(enErrLevel, NO_NUMBER, string.Empty, 
						sWindowTitle, sMessage, string.Empty, string.Empty, false, true, false);
		}
		
		/// <summary>
		/// Outputs the error message to the user.
		/// </summary>
		private static void LogError(enumErrorLevel	enErrLevel,
			string sMessage, string sWindowTitle, bool bLogInformation)
		{
			LogError(enErrLevel, NO_NUMBER, string.Empty, 
				sWindowTitle, sMessage, string.Empty, string.Empty, bLogInformation, true, false);
		}
		
		/// <summary>
		/// Outputs the error message to the user.
		/// </summary>
		private static void LogError(enumErrorLevel	enErrLevel,
									int iErrorNumber, string sUserMessage, string sWindowTitle,
									string sMessage, string sStackTrace, string sSource, 
									bool bLogInformation, bool bShowToUser,  bool bSafeProcess)
		{
			LogError(enErrLevel, iErrorNumber, sUserMessage, sWindowTitle,
				     sMessage, sStackTrace, sSource, bLogInformation,
				     bShowToUser,  bSafeProcess, true);
		}
		
		/// <summary>
		/// Outputs the error message to the user.
		/// </summary>
		private static void LogError(enumErrorLevel	enErrLevel,
			int iErrorNumber, string sUserMessage, string sWindowTitle,
			string sMessage, string sStackTrace, string sSource, 
			bool bLogInformation, bool bShowToUser,  bool bSafeProcess, bool bUseDebugFile)
		{
			// Only FatalError always logs, and Information logs when asked to; SevereError and
			// Warning are shown but never logged. Any other level leaves both flags false, so only
			// the debug file can receive output, and only if a buffer was filled.
			bool bLogMessage=false;
			bool bShowMessage=false;
			string sMessageType="Error";
			StringBuilder sbLogOutput=new StringBuilder(String.Empty);
			StringBuilder sbShowOutput=new StringBuilder(String.Empty);
			MessageBoxButtons mbb=MessageBoxButtons.OK;
			MessageBoxIcon mbi=MessageBoxIcon.Error;

			try
			{
				if (!bSafeProcess)
					sSource = GetOEMSource(sSource);
				                 
				switch(enErrLevel)
				{
					case enumErrorLevel.FatalError:
						
						bLogMessage=true;
						bShowMessage=true;
                        
						// An empty user message falls back to the technical message, so the user
						// never sees a blank box.
						if (sUserMessage.Length == 0)
						{
							sUserMessage = sMessage;
						}
                        
						if (iErrorNumber != NO_NUMBER)
						{
							sbLogOutput.AppendFormat("Error Number: {0}{1}", iErrorNumber.ToString(), "\n");
						}
                        
						sbLogOutput.AppendFormat("User Message: {0}{1}", sUserMessage, "\n");
						sbLogOutput.AppendFormat("Error Message: {0}{1}", sMessage, "\n");
						sbLogOutput.AppendFormat("Source: {0}{1}", sSource, "\n");
						// The format puts the newline before the trace, so the trace begins on its
						// own line and has no trailing newline.
						sbLogOutput.AppendFormat("Stack Trace: {0}{1}", "\n", sStackTrace);
						
						if (bShowToUser)
						{
							sbShowOutput.Append(sUserMessage);
							mbb=MessageBoxButtons.OK;
							mbi=MessageBoxIcon.Error;
						}
						
						sMessageType="Error";
                        
						break;
					case enumErrorLevel.SevereError:
						
						bLogMessage=false;
						bShowMessage=true;

						sbShowOutput.Append(sMessage);
						mbb=MessageBoxButtons.OK;
						mbi=MessageBoxIcon.Error;
                        
						break;
					case enumErrorLevel.Warning:
						
						bLogMessage=false;
						bShowMessage=true;
                        
						sbShowOutput.Append(sMessage);
						mbb=MessageBoxButtons.OK;
						mbi=MessageBoxIcon.Warning;
                        
						break;
					case enumErrorLevel.Information:
					
						bLogMessage=bLogInformation;
						bShowMessage=true;
						
						if (bLogInformation)
						{
							sbLogOutput.Append(sMessage);
							sMessageType="Information";
						}

						sbShowOutput.Append(sMessage);
						mbb=MessageBoxButtons.OK;
						mbi=MessageBoxIcon.Information;
						break;
				}
      
                
				if (bLogMessage)
				{
					LornerioEventLog appErrorLog=new LornerioEventLog();
					appErrorLog.WriteToLog(sbLogOutput.ToString(),sMessageType);
				}
				
				if (bShowMessage)
				{
					if (bShowToUser)
					{
						MessageBox.Show(sbShowOutput.ToString(), sWindowTitle, mbb, mbi);
					}
				}

				// The log text is preferred; the shown text is written only when nothing was built
				// for the log. For example, a Warning has no log text, so its message is what
				// reaches the debug file.
				if (bUseDebugFile)
				{
					if (sbLogOutput.Length > 0)
					{
						sbLogOutput.AppendFormat("{0}Date and time: {1}{0}", "\n", DateTime.Now.ToString());
						WriteToDebugFile(sbLogOutput.ToString(), bSafeProcess);
					}
					else if (sbShowOutput.Length > 0)
					{
						sbShowOutput.AppendFormat("{0}Date and time: {1}{0}", "\n", DateTime.Now.ToString());
						WriteToDebugFile(sbShowOutput.ToString(), bSafeProcess);
					}
				}
			}
			catch (Exception ex)
			{
				// Processing error, possibly because the
				// language dll is not loaded yet, but we don't want to
				// throw that exception...
				if (!bSafeProcess)
				{
				   SafeProcessError(enumErrorLevel.FatalError, NO_NUMBER, string.Empty, 
				    					ex.Message, ex.StackTrace, ex.Source, true, false);
				}
			}
		}
		
		private static void WriteToDebugFile(string sDebugInfo, bool bSafeProcess)
		{
			try
			{
				Debug appDebugFile=new Debug();

				// An empty Filename turns debug-file output off without raising an error.
				if (appDebugFile.Filename.Length > 0)
				{
					appDebugFile.OpenDebugFile();
					appDebugFile.WriteLineDebugFile(sDebugInfo);
					appDebugFile.CloseDebugFile();
				}
			}
			catch(Exception ex)
			{
				if (!bSafeProcess)
				{
					// Outside safe mode, the failure is reported with error number 19 and then
					// rethrown to the caller.
					SafeProcessError(enumErrorLevel.FatalError,
                                     19,
                                     GUILanguage.Instance.BuildErrorString(19, ex),
                                     ex.Message, ex.StackTrace, ex.Source, true, false);
					throw ex;
				}
			}
		}
	}
}
