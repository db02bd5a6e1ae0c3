	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Linq.Expressions;

	[global::System.Data.Linq.Mapping.TableAttribute(Name="beldavik.vw_BELDAVIK_PermissionOptions")]
	public class vw_BELDAVIK_PermissionOptions
	{
		private string _PermKey;
		private string _PermName;
		private string _PermData;
		private int _OrderKey;
		
		public vw_BELDAVIK_PermissionOptions()
		{
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PermKey", DbType="VarChar(50) NOT NULL", CanBeNull=false)]
		public string PermKey
		{
			get
			{
				return this._PermKey;
			}
			set
			{
				if ((this._PermKey != value))
				{
					this._PermKey = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PermName", DbType="VarChar(100) NOT NULL", CanBeNull=false)]
		public string PermName
		{
			get
			{
				return this._PermName;
			}
			set
			{
				if ((this._PermName != value))
				{
					this._PermName = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PermData", DbType="VarChar(MAX)")]
		public string PermData
		{
			get
			{
				return this._PermData;
			}
			set
			{
				if ((this._PermData != value))
				{
					this._PermData = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OrderKey", DbType="Int NOT NULL")]
		public int OrderKey
		{
			get
			{
				return this._OrderKey;
			}
			set
			{
				if ((this._OrderKey != value))
				{
					this._OrderKey = value;
				}
			}
		}
	}

	public class sp_SUDS_GetValueSetResult
	{
		private string _ValueKey;
		private string _ValueName;
		private string _ValueDescription;
		public sp_SUDS_GetValueSetResult()
		{
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ValueKey", DbType="VarChar(50) NOT NULL", CanBeNull=false)]
		public string ValueKey
		{
			get
			{
				return this._ValueKey;
			}
			set
			{
				if ((this._ValueKey != value))
				{
					this._ValueKey = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ValueName", DbType="VarChar(100) NOT NULL", CanBeNull=false)]
		public string ValueName
		{
			get
			{
				return this._ValueName;
			}
			set
			{
				if ((this._ValueName != value))
				{
					this._ValueName = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ValueDescription", DbType="VarChar(4000) NOT NULL", CanBeNull=false)]
		public string ValueDescription
		{
			get
			{
				return this._ValueDescription;
			}
			set
			{
				if ((this._ValueDescription != value))
				{
					this._ValueDescription = value;
				}
			}
		}
	}

	public class sp_SUDS_GetValueSetsResult
	{
		private string _ValueKey;
		private string _ValueName;
		private string _ValueDescription;
		public sp_SUDS_GetValueSetsResult()
		{
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ValueKey", DbType="VarChar(50) NOT NULL", CanBeNull=false)]
		public string ValueKey
		{
			get
			{
				return this._ValueKey;
			}
			set
			{
				if ((this._ValueKey != value))
				{
					this._ValueKey = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ValueName", DbType="VarChar(100) NOT NULL", CanBeNull=false)]
		public string ValueName
		{
			get
			{
				return this._ValueName;
			}
			set
			{
				if ((this._ValueName != value))
				{
					this._ValueName = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ValueDescription", DbType="VarChar(4000) NOT NULL", CanBeNull=false)]
		public string ValueDescription
		{
			get
			{
				return this._ValueDescription;
			}
			set
			{
				if ((this._ValueDescription != value))
				{
					this._ValueDescription = value;
				}
			}
		}
	}

	public class sp_SUDS_GetValuesResult
	{

		private int _ValueID;
		private string _OUMask;
		private string _ValueData;
		private int _OrderKey;

		public sp_SUDS_GetValuesResult()
		{
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_ValueID", DbType = "Int NOT NULL")]
		public int ValueID
		{
			get
			{
				return this._ValueID;
			}
			set
			{
				if ((this._ValueID != value))
				{
					this._ValueID = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_OUMask", DbType = "VarChar(100) NOT NULL", CanBeNull = false)]
		public string OUMask
		{
			get
			{
				return this._OUMask;
			}
			set
			{
				if ((this._OUMask != value))
				{
					this._OUMask = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_ValueData", DbType = "VarChar(1000) NOT NULL", CanBeNull = false)]
		public string ValueData
		{
			get
			{
				return this._ValueData;
			}
			set
			{
				if ((this._ValueData != value))
				{
					this._ValueData = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_OrderKey", DbType = "Int NOT NULL")]
		public int OrderKey
		{
			get
			{
				return this._OrderKey;
			}
			set
			{
				if ((this._OrderKey != value))
				{
					this._OrderKey = value;
				}
			}
		}
	}

	public class sp_BELDAVIK_GetPermissionsResult
	{

		private string _NTUserID;
		private int _PermissionsMask;

		public sp_BELDAVIK_GetPermissionsResult()
		{
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_NTUserID", DbType = "VarChar(50) NOT NULL", CanBeNull = false)]
		public string NTUserID
		{
			get
			{
				return this._NTUserID;
			}
			set
			{
				if ((this._NTUserID != value))
				{
					this._NTUserID = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_PermissionsMask", DbType = "Int NOT NULL")]
		public int PermissionsMask
		{
			get
			{
				return this._PermissionsMask;
			}
			set
			{
				if ((this._PermissionsMask != value))
				{
					this._PermissionsMask = value;
				}
			}
		}
	}
#pragma warning restore 1591
