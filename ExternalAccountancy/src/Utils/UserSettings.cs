/*
 * Persists per-user interface settings (grid layouts and named string control states) as one XML
 * file under the roaming application data folder. At runtime, control states live in a private
 * dictionary that SetControlState and the typed getters use. Only the public lists are serialized,
 * so SetupControlStates copies the dictionary into ControlStates before saving, and Load refills
 * the dictionary from that list after deserializing. XtraGridConfig keeps each grid's layout as
 * base64 text inside the settings object reached through LogUser.UserSettings, matched by id.
 * Stored layouts reach disk only when Save is later called on that object.
 */
using System;
using System.Linq;
using System.Xml;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.ComponentModel;
using DevExpress.XtraGrid.Views.Layout;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid;


namespace ExternalAccountancy.Utils
{
	/// <summary>Represents the settings of a particular User. </summary>
	[Serializable]
	[XmlInclude( typeof( XtraGridConfig ) )]
	[XmlInclude( typeof( List<XtraGridConfig> ) )]
	[XmlInclude( typeof( ControlState ) )]
	[XmlInclude( typeof( List<ControlState> ) )]
	[DesignerCategory( "code" )]
	[XmlType( AnonymousType = false )]
	public class UserSettings
	{
		[XmlElement]
		public List<XtraGridConfig> GridSettings
		{
			get {
				return gridSettings;
			}
			set {
				gridSettings = value;
			}
		}

		[XmlElement]
		public List<ControlState> ControlStates
		{
			get {
				return controlStates;
			}
			set {
				controlStates = value;
			}
		}
		private List<XtraGridConfig> gridSettings;
		private List<ControlState> controlStates;
		/// <summary>
		/// Working copy of control states keyed by name; being private, XmlSerializer never writes
		/// it, so it must be synced with controlStates in both directions.
		/// </summary>
		private Dictionary<string, string> controlStatesDict;

		public UserSettings()
		{
			gridSettings = new List<XtraGridConfig>();
			controlStates = new List<ControlState>();
			controlStatesDict = new Dictionary<string,string>();
		}

		// could easily be converted or extended to incl. other states like Position, Locations,...
		public void LoadControlStates()
		{
			foreach ( ControlState cs in controlStates ) {
				// If the saved list holds a name twice, the first entry wins and later ones are
				// ignored.
				if ( !controlStatesDict.ContainsKey( cs.Name ) ) controlStatesDict.Add( cs.Name, cs.Value );
			}
		} // LoadControlStates

		public void SetupControlStates()
		{
			// Clearing first makes the list an exact mirror of the dictionary; without it every
			// Save would append duplicates of entries already present.
			controlStates.Clear();
			foreach ( string key in controlStatesDict.Keys ) controlStates.Add( new ControlState { Name = key, Value = controlStatesDict[key] } );
		} // SetupControlStates

		public void SetControlState( string name, string value  )
		{
			// Inserts a new name or overwrites an existing one, so each name keeps exactly one
			// value.
			if ( controlStatesDict.ContainsKey( name ) ) controlStatesDict[name] = value;
			else controlStatesDict.Add( name, value );
		} // SetControlState
		public string GetControlStateAsString( string name ) 
		{
			// An unknown name yields an empty string rather than null.
			if ( controlStatesDict.ContainsKey( name ) ) return controlStatesDict[name]; 
			else return "";
		} //GetControlStateAsString()

		public int GetControlStateAsInt( string name ) 
		{
			// Int32.MinValue marks a missing name; a stored value that is not an integer makes
			// Convert.ToInt32 throw FormatException.
			if ( controlStatesDict.ContainsKey( name ) ) return Convert.ToInt32(controlStatesDict[name]);
			else return Int32.MinValue;
		} //GetControlStateAsInt()

		public double GetControlStateAsDouble( string name ) 
		{
			if ( controlStatesDict.ContainsKey( name ) ) return Convert.ToDouble( controlStatesDict[name] );
			else return double.NaN;
		} //GetControlStateAsDouble()

		public bool GetControlStateAsBoolean( string name ) 
		{
			// A missing name returns false, which cannot be told apart from a stored "False".
			if ( controlStatesDict.ContainsKey( name ) ) return Convert.ToBoolean(controlStatesDict[name]);
			else return false;
		} //GetControlStateAsBoolean()

		public void Save() 
		{
            // Must run before serializing, since the dictionary itself is not written to the file.
            SetupControlStates();
			// The file ends up at
			// ApplicationData\ExternalAccountancy.Main\Local\Default\UserSettings.xml; Load reads
			// the same path.
			string appDataPath = Path.Combine( System.Environment.GetFolderPath( System.Environment.SpecialFolder.ApplicationData ), "ExternalAccountancy.Main" );
			if ( !Directory.Exists( appDataPath ) ) Directory.CreateDirectory( appDataPath );
			if ( !Directory.Exists( Path.Combine( appDataPath, "Local") ) ) Directory.CreateDirectory( Path.Combine( appDataPath, "Local" ) );
			if ( !Directory.Exists( Path.Combine( appDataPath, @"Local\Default" ) ) ) Directory.CreateDirectory( Path.Combine( appDataPath, @"Local\Default" ) );

			string filename = Path.Combine( appDataPath, @"Local\Default" ) + @"\UserSettings.xml";
			XmlDocument xmlDoc = UserSettings.Serialize( this );
			xmlDoc.Save( filename );
		} // Save()

		public static UserSettings Load()
		{
			string appDataPath = Path.Combine( System.Environment.GetFolderPath( System.Environment.SpecialFolder.ApplicationData ), "ExternalAccountancy.Main" );
			// Without the file, a fresh instance with empty lists is returned; a malformed file
			// makes Load or Deserialize throw instead.
			if ( File.Exists( Path.Combine( appDataPath, @"Local\Default") + @"\UserSettings.xml" ) )
			{
				string filename = Path.Combine( appDataPath, @"Local\Default" ) + @"\UserSettings.xml";
				XmlDocument xmlDoc = new System.Xml.XmlDocument();
				xmlDoc.Load( filename );
				UserSettings us = UserSettings.Deserialize( xmlDoc );
				// Without this step the typed getters would see an empty dictionary even though
				// ControlStates was read from the file.
				us.LoadControlStates();
				return us;
			}
			return new UserSettings();
		} // Load()

		public static System.Xml.XmlDocument Serialize( UserSettings p_o )
		{
			MemoryStream stream = null;
			try
			{
				System.Xml.Serialization.XmlSerializer ser = new XmlSerializer( typeof( UserSettings ) );
				System.Xml.XmlDocument doc = new System.Xml.XmlDocument();

				stream = new MemoryStream();

				System.Xml.XmlTextWriter writer = new XmlTextWriter( stream, System.Text.Encoding.UTF8 );
				ser.Serialize( stream, p_o );

				// The serialized bytes are decoded as UTF-8 text and parsed back into an
				// XmlDocument for the caller.
				doc.LoadXml( UTF8ByteArrayToString( stream.ToArray() ) );
				return doc;
			}
			finally
			{
				if ( stream != null )
					stream.Dispose();
			}
		} // Serialize()

		public static UserSettings Deserialize( System.Xml.XmlDocument p_xmlDoc )
		{
			try
			{
				StringReader str = new StringReader( p_xmlDoc.InnerXml );
				XmlSerializer xmlSerial = new XmlSerializer( typeof( UserSettings ) );
				return ( UserSettings )xmlSerial.Deserialize( str );
			}
			catch ( Exception e )
			{
				throw e;
			}
		} // Deserialize()

		static private string UTF8ByteArrayToString( byte[] characters )
		{
			UTF8Encoding encoding = new System.Text.UTF8Encoding();
			string constructedString = encoding.GetString( characters );
			return ( constructedString );
		} // UTF8ByteArrayToString

		static private byte[] StringToUTF8ByteArray( string pXmlString )
		{
			UTF8Encoding encoding = new UTF8Encoding();
			Byte[] byteArray = encoding.GetBytes( pXmlString );
			return byteArray;
		} // StringToUTF8ByteArray
	} // UserSettings

	public class XtraGridConfig
	{
		private string gridName;
		private string devGridSettings;

		public string DevGridSettings
		{
			get {
				return devGridSettings;
			}
			set {
				devGridSettings = value;
			}
		}

		public string GridName
		{
			get {
				return gridName;
			}
			set {
				gridName = value;
			}
		}
        /// <summary>
        /// Stores grid configuration in user settings.
        /// </summary>
        /// <param name="grid">The GridControl whose configuration is to be stored.</param>
        /// <param name="id">Id of the configuration.</param>
		public static void Store( GridControl grid, string id )
		{
			bool isNew = true;
			// Looks for an entry whose GridName equals id; the first match has its layout
			// overwritten in place and the search stops.
			foreach ( XtraGridConfig x in LogUser.UserSettings.GridSettings )
			{
				if ( x.GridName == id )
				{
					using ( MemoryStream memStream = new MemoryStream() )
					{
						grid.MainView.SaveLayoutToStream( memStream ); //DevExpress library method.
						x.DevGridSettings = Convert.ToBase64String( memStream.ToArray() );
					}
					isNew = false;
					break;
				}
			}
			// No entry matched, so a new one is appended with the current layout.
			if ( isNew )
			{
				XtraGridConfig x = new XtraGridConfig{ GridName = id };
				using ( MemoryStream memStream = new MemoryStream() )
				{
					grid.MainView.SaveLayoutToStream( memStream ); //DevExpress library method.
					x.DevGridSettings = Convert.ToBase64String( memStream.ToArray() );
				}
				LogUser.UserSettings.GridSettings.Add( x );
			}
		} // Store()

		/// <summary>
        /// Restores grid configuration from user settings.
        /// </summary>
        /// <param name="grid">The GridControl whose configuration is to be restored.</param>
        /// <param name="id">Id of the configuration.</param>
		public static void Load( GridControl grid, string id )
		{
            XtraGridConfig x = null;
			// The loop has no break, so if several entries share the id, the last one is used.
			foreach ( XtraGridConfig tmpXtraGridConfig in LogUser.UserSettings.GridSettings )
			{
				if ( tmpXtraGridConfig.GridName == id )
				{
					x = tmpXtraGridConfig;
                }
			}
            // A missing entry or a null or empty layout leaves the grid unchanged; text that is
            // not valid base64 makes Convert.FromBase64String throw FormatException.
            if (x != null && x.DevGridSettings != null & x.DevGridSettings != "")
            {
                using (MemoryStream memStream = new MemoryStream(Convert.FromBase64String(x.DevGridSettings), false)) //with 'false', so the stream is read-only.
                {
                    grid.MainView.RestoreLayoutFromStream(memStream); //DevExpress library method.
                }
            }
		} // Load()

	} // class XtraGridConfig
} // namespace ExternalAccountancy.Utils
