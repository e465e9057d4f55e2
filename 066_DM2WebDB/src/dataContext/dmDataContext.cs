/*
 * Maps the DMResultItemView view and several DM2 stored procedures and functions onto LINQ to SQL.
 * ResultItemView is a plain row class whose column attributes name the private field to fill and
 * the SQL type of each column. ResultItemViewDataContext opens the connection, exposes the view as
 * a queryable table and turns each attributed method into a procedure or function call. The
 * mapping is read from these attributes by reflection, so the names and DbTypes here must match
 * the database.
 */
namespace DM2WebDB.dataContext {
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Reflection;
	using System.Linq.Expressions;
	using System;

	/// <summary>
	/// No column is marked as primary key, so LINQ to SQL can read these rows but cannot submit
	/// updates for them.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.DMResultItemView")]
	public class ResultItemView
	{
		
		/// <summary>
		/// Each backing field is named in a column's Storage, so LINQ to SQL fills the field
		/// directly when it materializes rows, bypassing the setters.
		/// </summary>
		private bool _IsEmailAppType;
		
		private string _AttachmentFileName;
		
		private System.Nullable<System.DateTime> _ItemModifiedTime;
		
		private string _ContainerID;
		
		private string _ResultSetID;
		
		private System.Nullable<int> _AppType;
		
		private string _OriginalFullPath;
		
		private string _DestinationPath;
		
		private System.Nullable<System.DateTime> _CreateTime;
		
		private System.Nullable<int> _RestoreStatus;
		
		private System.Nullable<System.DateTime> _RestoreTime;
		
		private System.Nullable<int> _Attribute;
		
		private string _documentID;
		
		private System.Nullable<int> _ClientID;
		
		private System.Nullable<int> _ERMStatus;
		
		private string _ResultSet;
		
		private string _CommentsBy;
		
		private System.Nullable<long> _CommentLength;
		
		private System.Nullable<int> _LegallyHeldFlag;
		
		private string _Tags;

		public ResultItemView()
		{
		}

		/// <summary>
		/// Every setter in this class assigns only when the value differs; no change notification
		/// is raised, so the comparison just skips redundant writes.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IsEmailAppType", DbType="Bit NOT NULL")]
		public bool IsEmailAppType
		{
			get
			{
				return this._IsEmailAppType;
			}
			set
			{
				if ((this._IsEmailAppType != value))
				{
					this._IsEmailAppType = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AttachmentFileName", DbType="NVarChar(MAX)")]
		public string AttachmentFileName
		{
			get
			{
				return this._AttachmentFileName;
			}
			set
			{
				if ((this._AttachmentFileName != value))
				{
					this._AttachmentFileName = value;
				}
			}
		}

		/// <summary>
		/// A NULL DateTime in the view arrives as a Nullable with no value, not as
		/// DateTime.MinValue.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ItemModifiedTime", DbType="DateTime")]
		public System.Nullable<System.DateTime> ItemModifiedTime
		{
			get
			{
				return this._ItemModifiedTime;
			}
			set
			{
				if ((this._ItemModifiedTime != value))
				{
					this._ItemModifiedTime = value;
				}
			}
		}

		/// <summary>
		/// CanBeNull=false tells the mapping this column never holds NULL; being fixed-width
		/// Char(36), shorter stored values come back padded with trailing spaces.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ContainerID", DbType="Char(36) NOT NULL", CanBeNull=false)]
		public string ContainerID
		{
			get
			{
				return this._ContainerID;
			}
			set
			{
				if ((this._ContainerID != value))
				{
					this._ContainerID = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ResultSetID", DbType="Char(36) NOT NULL", CanBeNull=false)]
		public string ResultSetID
		{
			get
			{
				return this._ResultSetID;
			}
			set
			{
				if ((this._ResultSetID != value))
				{
					this._ResultSetID = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AppType", DbType="Int")]
		public System.Nullable<int> AppType
		{
			get
			{
				return this._AppType;
			}
			set
			{
				if ((this._AppType != value))
				{
					this._AppType = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OriginalFullPath", DbType="NVarChar(MAX) NOT NULL", CanBeNull=false)]
		public string OriginalFullPath
		{
			get
			{
				return this._OriginalFullPath;
			}
			set
			{
				if ((this._OriginalFullPath != value))
				{
					this._OriginalFullPath = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DestinationPath", DbType="NVarChar(MAX) NOT NULL", CanBeNull=false)]
		public string DestinationPath
		{
			get
			{
				return this._DestinationPath;
			}
			set
			{
				if ((this._DestinationPath != value))
				{
					this._DestinationPath = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CreateTime", DbType="DateTime")]
		public System.Nullable<System.DateTime> CreateTime
		{
			get
			{
				return this._CreateTime;
			}
			set
			{
				if ((this._CreateTime != value))
				{
					this._CreateTime = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RestoreStatus", DbType="Int")]
		public System.Nullable<int> RestoreStatus
		{
			get
			{
				return this._RestoreStatus;
			}
			set
			{
				if ((this._RestoreStatus != value))
				{
					this._RestoreStatus = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RestoreTime", DbType="DateTime")]
		public System.Nullable<System.DateTime> RestoreTime
		{
			get
			{
				return this._RestoreTime;
			}
			set
			{
				if ((this._RestoreTime != value))
				{
					this._RestoreTime = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Attribute", DbType="Int")]
		public System.Nullable<int> Attribute
		{
			get
			{
				return this._Attribute;
			}
			set
			{
				if ((this._Attribute != value))
				{
					this._Attribute = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_documentID", DbType="VarChar(256) NOT NULL", CanBeNull=false)]
		public string documentID
		{
			get
			{
				return this._documentID;
			}
			set
			{
				if ((this._documentID != value))
				{
					this._documentID = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ClientID", DbType="Int")]
		public System.Nullable<int> ClientID
		{
			get
			{
				return this._ClientID;
			}
			set
			{
				if ((this._ClientID != value))
				{
					this._ClientID = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ERMStatus", DbType="Int")]
		public System.Nullable<int> ERMStatus
		{
			get
			{
				return this._ERMStatus;
			}
			set
			{
				if ((this._ERMStatus != value))
				{
					this._ERMStatus = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ResultSet", DbType="NVarChar(MAX) NOT NULL", CanBeNull=false)]
		public string ResultSet
		{
			get
			{
				return this._ResultSet;
			}
			set
			{
				if ((this._ResultSet != value))
				{
					this._ResultSet = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CommentsBy", DbType="Char(36) NOT NULL", CanBeNull=false)]
		public string CommentsBy
		{
			get
			{
				return this._CommentsBy;
			}
			set
			{
				if ((this._CommentsBy != value))
				{
					this._CommentsBy = value;
				}
			}
		}

		/// <summary>
		/// BigInt maps to long, so lengths beyond the int range still fit.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CommentLength", DbType="BigInt")]
		public System.Nullable<long> CommentLength
		{
			get
			{
				return this._CommentLength;
			}
			set
			{
				if ((this._CommentLength != value))
				{
					this._CommentLength = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LegallyHeldFlag", DbType="Int")]
		public System.Nullable<int> LegallyHeldFlag
		{
			get
			{
				return this._LegallyHeldFlag;
			}
			set
			{
				if ((this._LegallyHeldFlag != value))
				{
					this._LegallyHeldFlag = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Tags", DbType="NVarChar(MAX)")]
		public string Tags
		{
			get
			{
				return this._Tags;
			}
			set
			{
				if ((this._Tags != value))
				{
					this._Tags = value;
				}
			}
		}
	}

	/// <summary>
	/// Name only labels the database for the mapping; the database actually used comes from the
	/// connection passed in.
	/// </summary>
	[global::System.Data.Linq.Mapping.DatabaseAttribute(Name="DM2")]
	public class ResultItemViewDataContext : System.Data.Linq.DataContext
	{
		
		/// <summary>
		/// One attribute-based mapping source is shared by all instances, so the model it builds
		/// from the attributes is reused rather than rebuilt per context.
		/// </summary>
		private static MappingSource mappingSource = new AttributeMappingSource();
		
		/// <summary>
		/// With no connection given, uses the DM2ConnectionString3 entry of the project settings.
		/// </summary>
		public ResultItemViewDataContext() : 
				base(DM2WebDB.Properties.Settings.Default.DM2ConnectionString3, mappingSource)
		{
		}
		
		public ResultItemViewDataContext(string connection) : 
				base(connection, mappingSource)
		{
		}
		
		public ResultItemViewDataContext(System.Data.IDbConnection connection) : 
				base(connection, mappingSource)
		{
		}
		
		/// <summary>
		/// These overloads let the caller supply another mapping source, for example an XML
		/// mapping, instead of the shared attribute one.
		/// </summary>
		public ResultItemViewDataContext(string connection, MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
		}
		
		public ResultItemViewDataContext(System.Data.IDbConnection connection, MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
		}

		/// <summary>
		/// Each read returns the context's table for ResultItemView; queries on it are translated
		/// to SQL against the view and run only when enumerated.
		/// </summary>
		public System.Data.Linq.Table<ResultItemView> ResultItemViews
		{
			get
			{
				return this.GetTable<ResultItemView>();
			}
		}

		/// <summary>
		/// Calls sp_dm2_AddContainerView; the ref parameter carries the procedure's output request
		/// id back to the caller.
		/// </summary>
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="dbo.sp_dm2_AddContainerView")]
		public int AddContainerView([global::System.Data.Linq.Mapping.ParameterAttribute(DbType="VarChar(128)")] string i_ViewName, [global::System.Data.Linq.Mapping.ParameterAttribute(DbType="Int")] System.Nullable<int> i_ContainerType, [global::System.Data.Linq.Mapping.ParameterAttribute(DbType="Char(36)")] string i_UserGUID, [global::System.Data.Linq.Mapping.ParameterAttribute(DbType="Char(36)")] ref string o_RequestId)
		{
			// ExecuteMethodCall reads this very method's Function and Parameter attributes through
			// GetCurrentMethod, so the argument order here must match the declared parameters.
			IExecuteResult result = ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), i_ViewName, i_ContainerType, i_UserGUID, o_RequestId);
			// Index 3 is the fourth parameter, o_RequestId, whose output value is copied back
			// after the call.
			o_RequestId = ((string)(result.GetParameterValue(3)));
			// ReturnValue holds the procedure's integer return code.
			return ((int)(result.ReturnValue));
		}
		
		/// <summary>
		/// Yields the procedure's single result set as ResultItemView rows; the result can be
		/// enumerated only once.
		/// </summary>
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="dbo.sp_dm2_GetResultItemViewData")]
		public ISingleResult<ResultItemView> sp_dm2_GetResultItemViewData([global::System.Data.Linq.Mapping.ParameterAttribute(DbType="VarChar(MAX)")] string i_Containers)
		{
			IExecuteResult result = ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), i_Containers);
			return ((ISingleResult<ResultItemView>)(result.ReturnValue));
		}
		
		/// <summary>
		/// IsComposable lets this function appear inside a LINQ query, where it is translated into
		/// SQL rather than run on its own; a direct call runs it as a scalar query.
		/// </summary>
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="dbo.fn_dm2_ResultItemExistInContainers", IsComposable=true)]
		public System.Nullable<bool> fn_dm2_ResultItemExistInContainers([global::System.Data.Linq.Mapping.ParameterAttribute(DbType="Char(36)")] string i_ResultSetID, [global::System.Data.Linq.Mapping.ParameterAttribute(DbType="VarChar(MAX)")] string i_ContainerIDList)
		{
			return ((System.Nullable<bool>)(ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), i_ResultSetID, i_ContainerIDList).ReturnValue));
		}
		
		/// <summary>
		/// Returns null when the SQL function returns NULL; the separator is limited to three
		/// characters by its VarChar(3) parameter.
		/// </summary>
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="dbo.fn_dm2_SearchStrings", IsComposable=true)]
		public System.Nullable<bool> fn_dm2_SearchStrings([global::System.Data.Linq.Mapping.ParameterAttribute(DbType="VarChar(MAX)")] string var1, [global::System.Data.Linq.Mapping.ParameterAttribute(DbType="VarChar(MAX)")] string var2, [global::System.Data.Linq.Mapping.ParameterAttribute(DbType="VarChar(3)")] string seperator)
		{
			return ((System.Nullable<bool>)(ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), var1, var2, seperator).ReturnValue));
		}
		
		/// <summary>
		/// Maps the same procedure as sp_dm2_GetResultItemViewData but as multiple results, so the
		/// caller reads each set with GetResult&lt;ResultItemView&gt;.
		/// </summary>
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="dbo.sp_dm2_GetResultItemViewData")]
		[global::System.Data.Linq.Mapping.ResultTypeAttribute(typeof(ResultItemView))]
		public IMultipleResults GetResultItemViewData([global::System.Data.Linq.Mapping.ParameterAttribute(DbType="VarChar(MAX)")] string i_Containers)
		{
			IExecuteResult result = ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), i_Containers);
			return ((IMultipleResults)(result.ReturnValue));
		}
	}
}
