/*
 * Defines two message classes, BackupTypeRequest and SQLTunableParameters, both derived from
 * ProcessingInfoBase and marked for XML serialization and protobuf contracts. Every value is kept
 * in a private field behind a property. Each setter also raises a matching public bool flag, so a
 * reader can tell an assigned value from a default one. Properties are written as XML attributes
 * of the root element named in XmlRootAttribute, and each ProtoMember number is the protobuf tag
 * for that property. No property checks or converts a value; each is stored exactly as given.
 */
namespace SQLiDAMsg
{
	using System;
	using System.Xml.Serialization;
	using System.Xml.Schema;

	using XmlManagedMsg;

	/// <remarks/>
	[ProtoClass(575138483)]
	[System.Serializable()]
	[ProtoContract]
	[System.Xml.Serialization.XmlRootAttribute("SQLiDA_BackupTypeRequest", Namespace="", IsNullable=false)]
	public class BackupTypeRequest : ProcessingInfoBase
	{
		/// <summary>
		/// Each private field is paired with a public flag of the same name plus Specified. The
		/// flag starts false and only the property setter raises it, so a write that goes straight
		/// to the private field leaves the flag unchanged.
		/// </summary>
		private string reservedOption1Field;
		public bool reservedOption1FieldSpecified;
		private string reservedOption2Field;
		public bool reservedOption2FieldSpecified;
		private string databaseNameField;
		public bool databaseNameFieldSpecified;
		private int reservedOption3Field;
		public bool reservedOption3FieldSpecified;
		private int reservedOption4Field;
		public bool reservedOption4FieldSpecified;
		private int backupTypeField;
		/// <summary>
		/// The setter raises this flag for any value. Setting backupType to 0 leaves
		/// backupTypeField at its default of 0 but turns this flag true, and that is how an
		/// explicit 0 differs from an unset one.
		/// </summary>
		public bool backupTypeFieldSpecified;
		/// <summary>
		/// Held as a long here, while SQLStepRestoreInfo stores backup_set_id as a ulong under the
		/// same protobuf tag 14199605.
		/// </summary>
		private long backup_set_idField;
		public bool backup_set_idFieldSpecified;
		private int optionsField;
		public bool optionsFieldSpecified;

		/// <remarks/>
		[ProtoMember(9319956)]
		[System.Xml.Serialization.XmlAttributeAttribute()]		
		public string reservedOption1
		{
			get
			{
				return this.reservedOption1Field;
			}
			
			set
			{
				this.reservedOption1Field = value;
				// The flag is raised whatever the value, so assigning null still marks
				// reservedOption1 as specified. Nothing in this class sets a flag back to false,
				// so clearing one means writing false to the public field.
				this.reservedOption1FieldSpecified = true;
			}
		}

		/// <remarks/>
		[ProtoMember(9319957)]
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string reservedOption2
		{
			get
			{
				return this.reservedOption2Field;
			}
			
			set
			{
				this.reservedOption2Field = value;
				this.reservedOption2FieldSpecified = true;
			}
		}
        
		/// <remarks/>
		[ProtoMember(10668710)]
		[System.Xml.Serialization.XmlAttributeAttribute()]		
		public string databaseName
		{
			get
			{
				return this.databaseNameField;
			}
			
			set
			{
				this.databaseNameField = value;
				this.databaseNameFieldSpecified = true;
			}
		}
        
		
		/// <remarks/>
		[ProtoMember(9319958)]
		[System.Xml.Serialization.XmlAttributeAttribute()]		
		public int reservedOption3
		{
			get
			{
				return this.reservedOption3Field;
			}
			
			set
			{
				this.reservedOption3Field = value;
				this.reservedOption3FieldSpecified = true;
			}
		}
		
		/// <remarks/>
		[ProtoMember(9319959)]
		[System.Xml.Serialization.XmlAttributeAttribute()]		
		public int reservedOption4
		{
			get
			{
				return this.reservedOption4Field;
			}
			
			set
			{
				this.reservedOption4Field = value;
				this.reservedOption4FieldSpecified = true;
			}
		}
        
        
		/// <remarks/>
		[ProtoMember(5490716)]
		[System.Xml.Serialization.XmlAttributeAttribute()]		
		public int backupType
		{
			get
			{
				return this.backupTypeField;
			}
			
			set
			{
				this.backupTypeField = value;
				this.backupTypeFieldSpecified = true;
			}
		}

		/// <remarks/>
		[ProtoMember(14199605)]
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public long backup_set_id
		{
			get
			{
				return this.backup_set_idField;
			}

			set
			{
				this.backup_set_idField = value;
				this.backup_set_idFieldSpecified = true;
			}
		}

		/// <remarks/>
		[ProtoMember(8816286)]
		[System.Xml.Serialization.XmlAttributeAttribute()]		
		public int options
		{
			get
			{
				return this.optionsField;
			}
			
			set
			{
				this.optionsField = value;
				this.optionsFieldSpecified = true;
			}
		}

		
	}
	
    /// <remarks/>
	[ProtoClass(585581091)]
   [System.Serializable()]
   [ProtoContract]
   [System.Xml.Serialization.XmlRootAttribute("SQLiDA_SQLTunableParameters", Namespace="", IsNullable=false)]
    public class SQLTunableParameters : ProcessingInfoBase
    {
		/// <summary>
		/// The four tuning values are plain ints with no range check, so zero or negative values
		/// are kept as given. Each flag only records whether its setter ran.
		/// </summary>
		private int vdiMaxTransferSizeField;
		public bool vdiMaxTransferSizeFieldSpecified;
		private int vdiBlockSizeField;
		public bool vdiBlockSizeFieldSpecified;
		private int vdiTimeOutField;
		public bool vdiTimeOutFieldSpecified;
		private int vdiBufferCountField;
		public bool vdiBufferCountFieldSpecified;
								
		/// <remarks/>
		[ProtoMember(15191317)]
		[System.Xml.Serialization.XmlAttributeAttribute()]		
		public int vdiMaxTransferSize
		{
			get
			{
				return this.vdiMaxTransferSizeField;
			}
			
			set
			{
				this.vdiMaxTransferSizeField = value;
				// As with every setter here, the flag is raised even when the value equals the
				// previous one or the default.
				this.vdiMaxTransferSizeFieldSpecified = true;
			}
		}
        
		/// <remarks/>
		[ProtoMember(13212915)]
		[System.Xml.Serialization.XmlAttributeAttribute()]		
		public int vdiBlockSize
		{
			get
			{
				return this.vdiBlockSizeField;
			}
			
			set
			{
				this.vdiBlockSizeField = value;
				this.vdiBlockSizeFieldSpecified = true;
			}
		}
		
		/// <remarks/>
		[ProtoMember(14177606)]
		[System.Xml.Serialization.XmlAttributeAttribute()]		
		public int vdiTimeOut
		{
			get
			{
				return this.vdiTimeOutField;
			}
			
			set
			{
				this.vdiTimeOutField = value;
				this.vdiTimeOutFieldSpecified = true;
			}
		}

		/// <remarks/>
		[ProtoMember(748084)]
		[System.Xml.Serialization.XmlAttributeAttribute()]		
		public int vdiBufferCount
		{
			get
			{
				return this.vdiBufferCountField;
			}
			
			set
			{
				this.vdiBufferCountField = value;
				this.vdiBufferCountFieldSpecified = true;
			}
		}        		
	}	
}
