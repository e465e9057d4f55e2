/*
 * Defines SQLStepRestoreInfo, a message holding seven strings (the four LSN values, type and two
 * reserved options), two ints and two ulongs, and SQLStepRestoreInfoList, which wraps a list of
 * such entries. As in the other message classes, each scalar property stores its value in a
 * private field, and its setter raises a public Specified flag. Scalars map to XML attributes. The
 * list has no flag, so it may be null, empty or filled. No property parses, compares or orders the
 * LSN strings; they are kept exactly as given.
 */
namespace SQLiDAMsg
{
	using System;
	using System.Xml.Serialization;
	using System.Xml.Schema;

	using XmlManagedMsg;

	/// <remarks/>
	[ProtoClass(578126434)]
	[System.Serializable()]
	[ProtoContract]
	[System.Xml.Serialization.XmlRootAttribute("SQLiDA_SQLStepRestoreInfo", Namespace="", IsNullable=false)]
	public class SQLStepRestoreInfo : ProcessingInfoBase
	{
		private string reservedOption1Field;
		public bool reservedOption1FieldSpecified;
		/// <summary>
		/// lastLSN, checkpointLSN, fullbackupLSN and firstLSN are all strings with no parsing. Any
		/// ordering or comparison between them happens outside this class.
		/// </summary>
		private string lastLSNField;
		public bool lastLSNFieldSpecified;
		private string reservedOption2Field;
		public bool reservedOption2FieldSpecified;
		private int reservedOption3Field;
		public bool reservedOption3FieldSpecified;
		private int reservedOption4Field;
		public bool reservedOption4FieldSpecified;
		private string checkpointLSNField;
		public bool checkpointLSNFieldSpecified;
		/// <summary>
		/// backup_finish_time is a ulong, so it cannot hold a negative value. No unit or conversion
		/// is applied here; the number is stored as given.
		/// </summary>
		private ulong backup_finish_timeField;
		public bool backup_finish_timeFieldSpecified;
		private string fullbackupLSNField;
		public bool fullbackupLSNFieldSpecified;
		private string typeField;
		public bool typeFieldSpecified;
		private string firstLSNField;
		public bool firstLSNFieldSpecified;
		/// <summary>
		/// backup_set_id is a ulong here, while BackupTypeRequest keeps backup_set_id as a long
		/// under the same tag 14199605.
		/// </summary>
		private ulong backup_set_idField;
		public bool backup_set_idFieldSpecified;
		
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
				// The flag is raised on every assignment, including null, and nothing in this
				// class lowers it again.
				this.reservedOption1FieldSpecified = true;
			}
		}

		/// <remarks/>
		[ProtoMember(3245393)]
		[System.Xml.Serialization.XmlAttributeAttribute()]		
		public string lastLSN
		{
			get
			{
				return this.lastLSNField;
			}
			
			set
			{
				this.lastLSNField = value;
				// Assigning an empty string still marks lastLSN as specified, so the flag does not
				// guarantee a usable value.
				this.lastLSNFieldSpecified = true;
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
		[ProtoMember(14320927)]
		[System.Xml.Serialization.XmlAttributeAttribute()]		
		public string checkpointLSN
		{
			get
			{
				return this.checkpointLSNField;
			}
			
			set
			{
				this.checkpointLSNField = value;
				this.checkpointLSNFieldSpecified = true;
			}
		}

		/// <remarks/>
		[ProtoMember(4695036)]
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public ulong backup_finish_time
		{
			get
			{
				return this.backup_finish_timeField;
			}
			
			set
			{
				this.backup_finish_timeField = value;
				// A value of 0 still raises the flag, so an explicit 0 is distinguishable from a
				// finish time never set.
				this.backup_finish_timeFieldSpecified = true;
			}
		}
		
		/// <remarks/>
		[ProtoMember(10817782)]
		[System.Xml.Serialization.XmlAttributeAttribute()]		
		public string fullbackupLSN
		{
			get
			{
				return this.fullbackupLSNField;
			}
			
			set
			{
				this.fullbackupLSNField = value;
				this.fullbackupLSNFieldSpecified = true;
			}
		}

		/// <remarks/>
		[ProtoMember(3575610)]
		[System.Xml.Serialization.XmlAttributeAttribute()]		
		public string type
		{
			get
			{
				return this.typeField;
			}
			
			set
			{
				this.typeField = value;
				// type is a free string. This class applies no list of allowed values.
				this.typeFieldSpecified = true;
			}
		}

		/// <remarks/>
		[ProtoMember(3741431)]
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string firstLSN
		{
			get
			{
				return this.firstLSNField;
			}
			
			set
			{
				this.firstLSNField = value;
				this.firstLSNFieldSpecified = true;
			}
		}

		/// <remarks/>
		[ProtoMember(14199605)]
		[System.Xml.Serialization.XmlAttributeAttribute()]        
		public ulong backup_set_id
        {
            get
            {
                return this.backup_set_idField;
            }

            set
            {
                this.backup_set_idField = value;
                // The setter raises the flag even when the id stays 0.
                this.backup_set_idFieldSpecified = true;
            }
        }
		
	}
    /// <remarks/>
    [ProtoClass(577611296)]
    [System.Serializable()]
    [ProtoContract]
    [System.Xml.Serialization.XmlRootAttribute("SQLiDA_SQLStepRestoreInfoList", Namespace = "", IsNullable = false)]
    public class SQLStepRestoreInfoList : ProcessingInfoBase
    {
        /// <summary>
        /// List of SQLStepRestoreInfo entries with no flag. It starts null and holds whatever list
        /// is assigned, in that list's order.
        /// </summary>
        private System.Collections.Generic.List<SQLStepRestoreInfo> stepRestoreListField;

        /// <remarks/>
        [ProtoMember(9087456)]
        [ListAttribute("SQLiDAMsg.SQLStepRestoreInfo")]
        [System.Xml.Serialization.XmlElementAttribute("stepRestoreList", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.Collections.Generic.List<SQLStepRestoreInfo> stepRestoreList
        {
            get
            {
                // Returns the stored list itself, so edits through the getter change this message.
                // Null comes back when no list was assigned.
                return this.stepRestoreListField;
            }

            set
            {
                // Stores the reference without copying. Under XmlElementAttribute each entry
                // becomes its own stepRestoreList element with no wrapping element, and a null
                // list writes none.
                this.stepRestoreListField = value;
            }
        }
    }    
    
}
