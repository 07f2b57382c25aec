using System;

namespace velrara
{

	namespace pdc
	{

		/// <summary>
		///    <para>This exception is thrown when the API fails on setting, getting, updating, saving or setting default a value.</para>
		/// </summary>
		public class DLScannerSetupException : System.Exception
		{
			/// <summary>
			/// Holds the status that caused the exception, not the live native status at the time
			/// Message is read.
			/// </summary>
			public DLScannerSetupStatus Reason;

			public DLScannerSetupException(DLScannerSetupStatus SetupStatus)
			{
				Reason = SetupStatus;
			}

			/// <summary>
			///    <para>Returns a string which describes the exception.</para>
			/// </summary>
			public override string Message
			{
				get
				{
					// Every message starts with this prefix, even for OK; a Reason not listed
					// below yields the prefix alone.
					string temp = "DLScannerSetup ERROR";
					switch (Reason)
					{
						case DLScannerSetupStatus.OK:
							temp += ": OK!";
							break;
						case DLScannerSetupStatus.ErrorOnGet:
							temp += ": Error On Get Parameter Method";
							break;
						case DLScannerSetupStatus.ErrorOnSet:
							temp += ": Error On Set Parameter Method";
							break;
						case DLScannerSetupStatus.NotReady:
							temp += ": API Not Ready";
							break;
						case DLScannerSetupStatus.ErrorOnUpdate:
							temp += ": Error On Update Method";
							break;
						case DLScannerSetupStatus.ErrorOnReaderIdentifier:
							temp += ": Error On Get Reader Identifier  Method";
							break;
						case DLScannerSetupStatus.ErrorOnSetDefault:
							temp += ": Error On Set Default Method";
							break;
						case DLScannerSetupStatus.ErrorOnSave:
							temp += ": Error On Save Method";
							break;
					}
					return (temp);
				}
			}
		}

		/// <summary>
		/// Wraps a native setup object created lazily by init; every public operation creates it if
		/// needed and then checks the native status after the call.
		/// </summary>
		public class DLScannerSetup
		{
			/// <summary>
			/// Bytes per character in the native strings, which are decoded as UTF-16 below.
			/// </summary>
			private const uint sdkCharSizeOf = 2;
			/// <summary>
			/// Handle to the native object, held as an int; 0 means none has been created or it has
			/// been destroyed.
			/// </summary>
			private int m_thisPointer;

			/// <summary>
			/// Entry points are the exact exported names in sedapi.DLL; any change must match the
			/// export character for character.
			/// </summary>
			[System.Runtime.InteropServices.DllImport("sedapi.DLL", EntryPoint = "?X_Create@DLScannerSetupCWrapper@@SAPAVDLScannerSetup@@XZ")]
			private extern static int InternalCreateThisClass();

			[System.Runtime.InteropServices.DllImport("sedapi.DLL", EntryPoint = "?X_Destroy@DLScannerSetupCWrapper@@SAXPAVDLScannerSetup@@@Z")]
			private extern static void InternalDestroyThisClass(int pThis);

			[System.Runtime.InteropServices.DllImport("sedapi.DLL", EntryPoint = "?X_GetParameter@DLScannerSetupCWrapper@@SAKPAVDLScannerSetup@@K@Z")]
			private extern static uint InternalGetParameter(int pThis, uint nParameterIdentifier);

			[System.Runtime.InteropServices.DllImport("sedapi.DLL", EntryPoint = "?X_GetParameterString@DLScannerSetupCWrapper@@SAIPAVDLScannerSetup@@KPAGI@Z")]
			private extern static uint InternalGetParameterString(int pThis, uint nParameterIdentifier, byte[] lpBuff, uint BufSize);

			[System.Runtime.InteropServices.DllImport("sedapi.DLL", EntryPoint = "?X_GetReaderIdentifier@DLScannerSetupCWrapper@@SAHPAVDLScannerSetup@@@Z")]
			private extern static DLScanEngineClassID InternalGetReaderIdentifier(int pThis);

			[System.Runtime.InteropServices.DllImport("sedapi.DLL", EntryPoint = "?X_GetStatus@DLScannerSetupCWrapper@@SAHPAVDLScannerSetup@@@Z")]
			private extern static DLScannerSetupStatus InternalGetStatus(int pThis);

			[System.Runtime.InteropServices.DllImport("sedapi.DLL", EntryPoint = "?X_GetXMLDescriptionText@DLScannerSetupCWrapper@@SAIPAVDLScannerSetup@@PAGI@Z")]
			private extern static uint InternalGetXMLDescriptionText(int pThis, byte[] lpBuff, uint BufSize);

			[System.Runtime.InteropServices.DllImport("sedapi.DLL", EntryPoint = "?X_GetXMLDescriptionTextLength@DLScannerSetupCWrapper@@SAIPAVDLScannerSetup@@@Z")]
			private extern static uint InternalGetXMLDescriptionTextLength(int pThis);

			[System.Runtime.InteropServices.DllImport("sedapi.DLL", EntryPoint = "?X_SetXMLDescriptionText@DLScannerSetupCWrapper@@SA?AW4DLXmlParserStatus@DLScannerSetup@@PAV3@PBGI@Z")]
			private extern static DLXmlParserStatus InternalSetXMLDescriptionText(int pThis, string xmlbuffer, int xmlbufferlength);

			[System.Runtime.InteropServices.DllImport("sedapi.DLL", EntryPoint = "?X_Save@DLScannerSetupCWrapper@@SAXPAVDLScannerSetup@@@Z")]
			private extern static void InternalSave(int pThis);

			[System.Runtime.InteropServices.DllImport("sedapi.DLL", EntryPoint = "?X_SetDefault@DLScannerSetupCWrapper@@SAXPAVDLScannerSetup@@@Z")]
			private extern static void InternalSetDefault(int pThis);

			[System.Runtime.InteropServices.DllImport("sedapi.DLL", EntryPoint = "?X_SetParameter@DLScannerSetupCWrapper@@SAXPAVDLScannerSetup@@KK@Z")]
			private extern static void InternalSetParameter(int pThis, uint nParameterIdentifier, uint nParameterValue);

			[System.Runtime.InteropServices.DllImport("sedapi.DLL", EntryPoint = "?X_SetParameterString@DLScannerSetupCWrapper@@SAXPAVDLScannerSetup@@KPAGI@Z")]
			private extern static void InternalSetParameterString(int pThis, uint nParameterIdentifier, byte[] lpBuff, uint BufSize);

			[System.Runtime.InteropServices.DllImport("sedapi.DLL", EntryPoint = "?X_Update@DLScannerSetupCWrapper@@SAXPAVDLScannerSetup@@@Z")]
			private extern static void InternalUpdate(int pThis);

			/// <summary>
			///    <para> The DLScannerSetup is a class that includes methods for setting/getting
			///               parameters of the reader.</para>
			/// </summary>

			public DLScannerSetup()
			{
			}

			/// <summary>
			/// Releases the native object when the wrapper is collected, if deinit was not called
			/// first.
			/// </summary>
			~DLScannerSetup()
			{
				deinit();
			}

			/// <summary>
			///    <para>Initialize (if necessary) the pointer to the DLScannerSetupC API class. 
			///               It returns true if the initialization is successful, false otherwise.</para>
			/// </summary>
			public bool init()
			{
				bool retVal = false;
				// A pointer of 0 means no native object exists; one is created on first use and
				// reused afterwards.
				if (m_thisPointer == 0)
				{
					m_thisPointer = InternalCreateThisClass();
					retVal = true;
				}
				else
				{
					retVal = true;
				}
				return (retVal);
			}

			/// <summary>
			///    <para>Clean the pointer to DLScannerSetupC API class.</para>
			/// </summary>
			public void deinit()
			{
				if (m_thisPointer != 0)
				{
					InternalDestroyThisClass(m_thisPointer);
					// Zeroing the pointer stops the finalizer or a second deinit from destroying
					// the same native object twice, and lets a later init create a new one.
					m_thisPointer = 0;
				}
			}

			/// <summary>
			/// Returns the whole description as text; length and contents come from two separate
			/// native calls.
			/// </summary>
			protected string getXMLDescriptionText()
			{
				if (!init())
				{
					throw(new DLScannerSetupException(DLScannerSetupStatus.NotReady));
				}

				uint Len = 0;
				byte[] strout = null;

				Len = InternalGetXMLDescriptionTextLength(m_thisPointer);
				// The native length is a character count; at two bytes per UTF-16 character, 10
				// characters need a 20-byte buffer.
				Len = Len * sdkCharSizeOf;

	 			// A zero length skips allocation, and the method returns an empty string.
	 			if (Len > 0)
				{
			 		strout = new byte[Len];

					// The native call takes the capacity in characters, not bytes, so the byte
					// length is divided back: 20 bytes becomes 10.
					InternalGetXMLDescriptionText(m_thisPointer, strout, Len / sdkCharSizeOf);
				}
				if (strout != null)
				{
					return(System.Text.Encoding.Unicode.GetString(strout, 0, (int)Len));
				}
				else
				{
					return("");
				}
			}


			/// <summary>
			/// Any status other than DLXmlParserOK is reported as ErrorOnSet, so the specific
			/// parser status is not passed on.
			/// </summary>
			protected void setXMLDescriptionText(string xmlbuffer)
			{
				if (!init())
				{
					throw(new DLScannerSetupException(DLScannerSetupStatus.NotReady));
				}

				try
				{
					// A null xmlbuffer throws on Length. The length passed is in UTF-16
					// characters.
					if (InternalSetXMLDescriptionText(m_thisPointer, xmlbuffer, xmlbuffer.Length) != DLXmlParserStatus.DLXmlParserOK)
					{
						throw(new DLScannerSetupException(DLScannerSetupStatus.ErrorOnSet));
					}
				}
				catch (MissingMethodException)
				{
				}
			}


			/// <summary>
			///    <para>Set a value for the parameter you want to configure in the reader. 
			///               The parameters you can use must be set using the Parameters list.</para>
			/// </summary>
			public void setParameter(uint ParameterIdentifier, uint ParameterValue)
			{
				if (init())
				{
					InternalSetParameter(m_thisPointer, ParameterIdentifier, ParameterValue);
					// The native setter returns nothing, so failure is only visible through the
					// status read afterwards.
					if (Status != DLScannerSetupStatus.OK)
					{
						throw(new DLScannerSetupException(DLScannerSetupStatus.ErrorOnSet));
					}
				}
                else
                {
					throw(new DLScannerSetupException(DLScannerSetupStatus.NotReady));
                }
			}


			/// <summary>
			///    <para>Set a string value for the parameter you want to configure in the reader. 
			///               The parameters you can use must be set using the Parameters list.</para>
			/// </summary>
			public void setParameterString(uint ParameterIdentifier, string ParameterValue)
			{
				if (init())
				{
					// Builds UTF-16 little-endian bytes by hand, low byte first: "AB" becomes 41
					// 00 42 00. A null value throws here; an empty value sends a zero-length
					// buffer.
					byte[] strin = new byte[ParameterValue.Length * 2];
					int i = 0, j = 0;
					while (i < ParameterValue.Length)
					{
						strin[j] = (byte)(ParameterValue[i] & 0x00ff);
						strin[j + 1] = (byte)((ParameterValue[i] & 0xff00) >> 8); 
						i = i + 1;
						j = j + 2;
					}
					// The size passed is the character count, not the byte count of strin.
					InternalSetParameterString(m_thisPointer, ParameterIdentifier, strin, (uint)ParameterValue.Length);
					if (Status != DLScannerSetupStatus.OK)
					{
						throw(new DLScannerSetupException(DLScannerSetupStatus.ErrorOnSet));
					}
				}
                else
                {
					throw(new DLScannerSetupException(DLScannerSetupStatus.NotReady));
                }
			}

			/// <summary>
			///    <para>Get the value of the parameter you want to retrieve from the reader. 
			///               The parameters you can use must be set using the Parameters list.</para>
			/// </summary>
			public uint getParameter(uint ParameterIdentifier)
			{
				if (!init())
				{
					throw(new DLScannerSetupException(DLScannerSetupStatus.NotReady));
				}
				// The returned value is only trusted once the status read afterwards is OK.
				uint par_val = InternalGetParameter(m_thisPointer, ParameterIdentifier);
				if (Status != DLScannerSetupStatus.OK)
				{
					throw(new DLScannerSetupException(DLScannerSetupStatus.ErrorOnGet));
				}
				return(par_val);
			}


			/// <summary>
			///    <para>Get the string value of the parameter you want to retrieve from the reader. 
			///               The parameters you can use must be set using the Parameters list.</para>
			/// </summary>
			public string getParameterString(uint ParameterIdentifier)
			{
				if (!init())
				{
					throw(new DLScannerSetupException(DLScannerSetupStatus.NotReady));
				}
				uint BufSize = 0;

				byte[] strout = null;

				// First call with a null buffer and size 0 only asks for the needed length in
				// characters; the text is read by the second call.
				BufSize = InternalGetParameterString(m_thisPointer, ParameterIdentifier, strout, BufSize);
				if (Status != DLScannerSetupStatus.OK)
				{
					throw(new DLScannerSetupException(DLScannerSetupStatus.ErrorOnGet));
				}
				// Converts the character count to bytes for the allocation; the byte count is also
				// what is decoded below.
				BufSize = BufSize * sdkCharSizeOf;
	 			if (BufSize > 0)
				{
			 		strout = new byte[BufSize];
		
					// The capacity is passed in characters, matching the count returned by the
					// first call.
					InternalGetParameterString(m_thisPointer, ParameterIdentifier, strout, BufSize / sdkCharSizeOf);
					if (Status != DLScannerSetupStatus.OK)
					{
						throw(new DLScannerSetupException(DLScannerSetupStatus.ErrorOnGet));
					}
				}
				if (strout != null)
				{
					return(System.Text.Encoding.Unicode.GetString(strout, 0, (int)BufSize));
				}
				else
				{
					return("");
				}
			}

			/// <summary>
			///    <para>Get XMLText that describes the object.</para>
			/// </summary>
			public string XMLDescription
			{
				get
				{
					return(getXMLDescriptionText());
				}
				set
				{
					setXMLDescriptionText(value);
				}
			}

			/// <summary>
			///    <para>Get the status of the scanner setup API.</para>
			/// </summary>
			public DLScannerSetupStatus Status
			{
				get
				{
					// Reading Status also creates the native object if none exists yet.
					if (!init())
					{
						throw(new DLScannerSetupException(DLScannerSetupStatus.NotReady));
					}
					return(InternalGetStatus(m_thisPointer));
				}
			}


			/// <summary>
			///    <para> Use this function to set the values of the parameters to the factory defaults. After this funcion is called, you must call setParameter for each parameter you want configure, then call update in order to download the new configuration.</para>
			/// </summary>
			public void setDefault()
			{
				if (init())
				{
					// Resets values in the native object only; per the summary, setParameter and
					// update are still needed to configure the reader.
					InternalSetDefault(m_thisPointer);
					if (Status != DLScannerSetupStatus.OK)
					{
						throw(new DLScannerSetupException(DLScannerSetupStatus.ErrorOnSetDefault));
					}
				}
				else
				{
					throw(new DLScannerSetupException(DLScannerSetupStatus.NotReady));
				}
			}


			/// <summary>
			///    <para>Use this function to save the current specified parameters.</para>
			/// </summary>
			public void save()
			{
				if (init())
				{
					InternalSave(m_thisPointer);
					if (Status != DLScannerSetupStatus.OK)
					{
						throw(new DLScannerSetupException(DLScannerSetupStatus.ErrorOnSave));
					}
				}
				else
				{
					throw(new DLScannerSetupException(DLScannerSetupStatus.NotReady));
				}
			}


			/// <summary>
			///    <para> Sends the setup parameters data to the reader. If changes have been made to the settings with functions such as setParameter, the update function must be called in order to download and make the configuration changes active.</para>
			/// </summary>
			public void update()
			{
				if (init())
				{
					InternalUpdate(m_thisPointer);
					if (Status != DLScannerSetupStatus.OK)
					{
						throw(new DLScannerSetupException(DLScannerSetupStatus.ErrorOnUpdate));
					}
				}
				else
				{
					throw(new DLScannerSetupException(DLScannerSetupStatus.NotReady));
				}
			}

			/// <summary>
			///    <para> <code>getReaderIdentifier</code> returns the classID of the attached hardware.</para>
			/// </summary>
			public DLScanEngineClassID getReaderIdentifier()
			{
				if (!init())
				{
					throw(new DLScannerSetupException(DLScannerSetupStatus.NotReady));
				}
				// The status is checked after the call, so an unreadable identifier surfaces as
				// ErrorOnReaderIdentifier rather than as a value.
				DLScanEngineClassID classID = InternalGetReaderIdentifier(m_thisPointer);
				if (Status != DLScannerSetupStatus.OK)
				{
					throw(new DLScannerSetupException(DLScannerSetupStatus.ErrorOnReaderIdentifier));
				}
				return(classID);
			}


            protected ReaderTypeProductionID AssignReaderType(uint readerId)
            {
                // Any identifier not listed below maps to RTP_Undefined.
                ReaderTypeProductionID readerType = ReaderTypeProductionID.RTP_Undefined;

                uint aux = readerId;
                // Several distinct identifiers map to the same reader type; the table is matched
                // on exact values only, with no masking of bits.
                switch(aux)
                {
                    case 0:
                        readerType =  ReaderTypeProductionID.RTP_Laser;
                        break;
                    case 1:
                        readerType =  ReaderTypeProductionID.RTP_Imager;
                        break;
                    case 2:
                        readerType =  ReaderTypeProductionID.RTP_LinearCCD;
                        break;
                    case 3:
                        readerType =  ReaderTypeProductionID.RTP_LinearCCD;
                        break;
                    case 4:
                        readerType =  ReaderTypeProductionID.RTP_Undefined;
                        break;
                    case 5:
                        readerType =  ReaderTypeProductionID.RTP_Undefined;
                        break;
                    case 0xF:
                        readerType =  ReaderTypeProductionID.RTP_Imager;
                        break;
                    case 0x10000000:
                        readerType =  ReaderTypeProductionID.RTP_LinearCCD;
                        break;
                    case 0x10000002:
                        readerType =  ReaderTypeProductionID.RTP_LinearCCD;
                        break;
                    case 0x10000003:
                        readerType =  ReaderTypeProductionID.RTP_LinearCCD;
                        break;
                    case 0x10000004:
                        readerType =  ReaderTypeProductionID.RTP_LinearCCD;
                        break;
                    case 0x20000000:
                        readerType =  ReaderTypeProductionID.RTP_Laser;
                        break;
                    case 0x40000000:
                        readerType =  ReaderTypeProductionID.RTP_Undefined;
                        break;
                    case 0x60000000:
                        readerType =  ReaderTypeProductionID.RTP_Undefined;
                        break;
                }
                return readerType;
            }


            public ReaderTypeProductionID GetCurrentReaderType()
            {
				// Throws DLScannerSetupException if the identifier cannot be read, before any
				// mapping is done.
				DLScanEngineClassID classID = getReaderIdentifier();
                ReaderTypeProductionID readerType = AssignReaderType((uint)classID);
                return(readerType);
            }
        
			/// <summary>
			/// Values are returned directly by the native call, so the order must match the native
			/// enumeration, with success at 0.
			/// </summary>
			private enum DLXmlParserStatus
			{
                /// <summary>
                ///    <para> XML vs DTD matched</para>
                /// </summary>            
                DLXmlParserOK = 0,  
                /// <summary>
                ///    <para> XML vs DTD matching failure</para>
                /// </summary>            
                DLXmlParserValidatingError,
                /// <summary>
                ///    <para> the parameter value doesn't have the corrispective attribute</para>
                /// </summary>            
                DLXmlParserLoadingParameterError,  
                /// <summary>
                ///    <para> the paramater value is undefined for that parameter</para>
                /// </summary>            
                DLXmlParserParameterWithoutValue, 
                /// <summary>
                ///    <para> the attribute is undefined for that parameter</para>
                /// </summary>            
                DLXmlParserParameterWithoutAttribute,
                /// <summary>
                ///    <para> the null pointer string is not loadable</para>
                /// </summary>            
                DLXmlParserNullPointerString,  
                /// <summary>
                ///    <para> this function is not available for that product</para>
                /// </summary>            
                DLXmlParserNotAvailable
            }
        }
    }
}
