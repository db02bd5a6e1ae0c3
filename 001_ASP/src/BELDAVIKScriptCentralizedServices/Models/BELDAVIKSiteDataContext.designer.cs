#pragma warning disable 1591

	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Reflection;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;

	[global::System.Data.Linq.Mapping.DatabaseAttribute(Name="CSMSupport")]
	public partial class BELDAVIKSiteDataContext : System.Data.Linq.DataContext
	{
		
		private static System.Data.Linq.Mapping.MappingSource mappingSource = new AttributeMappingSource();
		
		#region Extensibility Method Definitions
		partial void OnCreated();
    #endregion
		
		public BELDAVIKSiteDataContext() : 
				base(CreateConnection(global::System.Configuration.ConfigurationManager.ConnectionStrings["BELDAVIKSiteDataConnectionString"]), mappingSource)
		{
			OnCreated();
		}
		
		// The connection comes from the provider that the connection string's providerName names.
		private static IDbConnection CreateConnection(global::System.Configuration.ConnectionStringSettings settings)
		{
			IDbConnection connection = global::System.Data.Common.DbProviderFactories.GetFactory(settings.ProviderName).CreateConnection();
			connection.ConnectionString = settings.ConnectionString;
			return connection;
		}
		
		public BELDAVIKSiteDataContext(string connection) : 
				base(connection, mappingSource)
		{
			OnCreated();
		}
		
		public BELDAVIKSiteDataContext(System.Data.IDbConnection connection) : 
				base(connection, mappingSource)
		{
			OnCreated();
		}
		
		public BELDAVIKSiteDataContext(string connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
			OnCreated();
		}
		
		public BELDAVIKSiteDataContext(System.Data.IDbConnection connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
			OnCreated();
		}

		public System.Data.Linq.Table<tb_SUDS_Values> tb_SUDS_Values
		{
			get
			{
				return this.GetTable<tb_SUDS_Values>();
			}
		}
		
		public System.Data.Linq.Table<tb_SUDS_ValueSets> tb_SUDS_ValueSets
		{
			get
			{
				return this.GetTable<tb_SUDS_ValueSets>();
			}
		}
		
		public System.Data.Linq.Table<tb_BELDAVIK_SitePermissions> tb_BELDAVIK_SitePermissions
		{
			get
			{
				return this.GetTable<tb_BELDAVIK_SitePermissions>();
			}
		}
		
		public System.Data.Linq.Table<vw_BELDAVIK_PermissionOptions> vw_BELDAVIK_PermissionOptions
		{
			get
			{
				return this.GetTable<vw_BELDAVIK_PermissionOptions>();
			}
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="beldavik.sp_SUDS_AddValue")]
		public int sp_SUDS_AddValue([global::System.Data.Linq.Mapping.ParameterAttribute(Name="ValueKey", DbType="VarChar(50)")] string valueKey, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="OUMask", DbType="VarChar(100)")] string oUMask, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="ValueData", DbType="VarChar(1000)")] string valueData)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), valueKey, oUMask, valueData);
			return ((int)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="beldavik.sp_SUDS_AddValueSet")]
		public int sp_SUDS_AddValueSet([global::System.Data.Linq.Mapping.ParameterAttribute(Name="ValueKey", DbType="VarChar(50)")] string valueKey, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="ValueName", DbType="VarChar(100)")] string valueName, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="ValueDescription", DbType="VarChar(4000)")] string valueDescription)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), valueKey, valueName, valueDescription);
			return ((int)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="beldavik.sp_SUDS_DeleteValue")]
		public int sp_SUDS_DeleteValue([global::System.Data.Linq.Mapping.ParameterAttribute(Name="ValueID", DbType="Int")] System.Nullable<int> valueID)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), valueID);
			return ((int)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="beldavik.sp_SUDS_DeleteValueSet")]
		public int sp_SUDS_DeleteValueSet([global::System.Data.Linq.Mapping.ParameterAttribute(Name="ValueKey", DbType="VarChar(50)")] string valueKey)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), valueKey);
			return ((int)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="beldavik.sp_SUDS_GetValueSet")]
		public ISingleResult<sp_SUDS_GetValueSetResult> sp_SUDS_GetValueSet([global::System.Data.Linq.Mapping.ParameterAttribute(Name="ValueKey", DbType="VarChar(50)")] string valueKey)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), valueKey);
			return ((ISingleResult<sp_SUDS_GetValueSetResult>)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="beldavik.sp_SUDS_GetValueSets")]
		public ISingleResult<sp_SUDS_GetValueSetsResult> sp_SUDS_GetValueSets()
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())));
			return ((ISingleResult<sp_SUDS_GetValueSetsResult>)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="beldavik.sp_SUDS_UpdateValueSet")]
		public int sp_SUDS_UpdateValueSet([global::System.Data.Linq.Mapping.ParameterAttribute(Name="ValueKey", DbType="VarChar(50)")] string valueKey, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="ValueName", DbType="VarChar(100)")] string valueName, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="ValueDescription", DbType="VarChar(4000)")] string valueDescription)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), valueKey, valueName, valueDescription);
			return ((int)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="beldavik.sp_SUDS_GetValues")]
		public ISingleResult<sp_SUDS_GetValuesResult> sp_SUDS_GetValues([global::System.Data.Linq.Mapping.ParameterAttribute(Name="ValueKey", DbType="VarChar(50)")] string valueKey)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), valueKey);
			return ((ISingleResult<sp_SUDS_GetValuesResult>)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="beldavik.sp_SUDS_ValueMoveDown")]
		public int sp_SUDS_ValueMoveDown([global::System.Data.Linq.Mapping.ParameterAttribute(Name="ValueID", DbType="Int")] System.Nullable<int> valueID)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), valueID);
			return ((int)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="beldavik.sp_SUDS_ValueMoveUp")]
		public int sp_SUDS_ValueMoveUp([global::System.Data.Linq.Mapping.ParameterAttribute(Name="ValueID", DbType="Int")] System.Nullable<int> valueID)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), valueID);
			return ((int)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="beldavik.sp_SUDS_UpdateValue")]
		public int sp_SUDS_UpdateValue([global::System.Data.Linq.Mapping.ParameterAttribute(Name="ValueID", DbType="Int")] System.Nullable<int> valueID, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="OUMask", DbType="VarChar(100)")] string oUMask, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="ValueData", DbType="VarChar(1000)")] string valueData)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), valueID, oUMask, valueData);
			return ((int)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="beldavik.sp_BELDAVIK_GetPermissions")]
		public ISingleResult<sp_BELDAVIK_GetPermissionsResult> sp_BELDAVIK_GetPermissions()
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())));
			return ((ISingleResult<sp_BELDAVIK_GetPermissionsResult>)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="beldavik.sp_BELDAVIK_SetPermissions")]
		public int sp_BELDAVIK_SetPermissions([global::System.Data.Linq.Mapping.ParameterAttribute(Name="NTUserID", DbType="VarChar(50)")] string nTUserID, [global::System.Data.Linq.Mapping.ParameterAttribute(Name="PermissionsMask", DbType="Int")] System.Nullable<int> permissionsMask)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), nTUserID, permissionsMask);
			return ((int)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="beldavik.sp_BELDAVIK_DeleteUser")]
		public int sp_BELDAVIK_DeleteUser([global::System.Data.Linq.Mapping.ParameterAttribute(Name="NTUserID", DbType="VarChar(50)")] string nTUserID)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), nTUserID);
			return ((int)(result.ReturnValue));
		}
	}

	[global::System.Data.Linq.Mapping.TableAttribute(Name="beldavik.tb_SUDS_Values")]
	public partial class tb_SUDS_Values : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private int _ValueID;

		private string _ValueKey;

		private string _OUMask;

		private string _ValueData;

		private int _OrderKey;

		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		#region Extensibility Method Definitions
		partial void OnCreated();
		partial void OnValueIDChanging(int value);
		partial void OnValueIDChanged();
		partial void OnValueKeyChanging(string value);
		partial void OnValueKeyChanged();
		partial void OnOUMaskChanging(string value);
		partial void OnOUMaskChanged();
		partial void OnValueDataChanging(string value);
		partial void OnValueDataChanged();
		partial void OnOrderKeyChanging(int value);
		partial void OnOrderKeyChanged();
		#endregion

		public tb_SUDS_Values()
		{
			OnCreated();
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ValueID", AutoSync=AutoSync.Always, DbType="Int NOT NULL IDENTITY", IsDbGenerated=true)]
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
                    this.OnValueIDChanging(value);
                    this.SendPropertyChanging();
                    this._ValueID = value;
                    this.SendPropertyChanged("ValueID");
                    this.OnValueIDChanged();
                }
            }
        }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ValueKey", DbType="VarChar(50) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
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
                    this.OnValueKeyChanging(value);
                    this.SendPropertyChanging();
                    this._ValueKey = value;
                    this.SendPropertyChanged("ValueKey");
                    this.OnValueKeyChanged();
                }
            }
        }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OUMask", DbType="VarChar(100) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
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
                    this.OnOUMaskChanging(value);
                    this.SendPropertyChanging();
                    this._OUMask = value;
                    this.SendPropertyChanged("OUMask");
                    this.OnOUMaskChanged();
                }
            }
        }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ValueData", DbType="VarChar(1000) NOT NULL", CanBeNull=false)]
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
                    this.OnValueDataChanging(value);
                    this.SendPropertyChanging();
                    this._ValueData = value;
                    this.SendPropertyChanged("ValueData");
                    this.OnValueDataChanged();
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
					this.OnOrderKeyChanging(value);
					this.SendPropertyChanging();
					this._OrderKey = value;
					this.SendPropertyChanged("OrderKey");
					this.OnOrderKeyChanged();
				}
			}
		}

		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}

	[global::System.Data.Linq.Mapping.TableAttribute(Name="beldavik.tb_SUDS_ValueSets")]
	public partial class tb_SUDS_ValueSets : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private string _ValueKey;
		
		private string _ValueName;
		
		private string _ValueDescription;

		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		#region Extensibility Method Definitions
		partial void OnCreated();
		partial void OnValueKeyChanging(string value);
		partial void OnValueKeyChanged();
		partial void OnValueNameChanging(string value);
		partial void OnValueNameChanged();
		partial void OnValueDescriptionChanging(string value);
		partial void OnValueDescriptionChanged();
		#endregion

		public tb_SUDS_ValueSets()
		{
			OnCreated();
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ValueKey", DbType="VarChar(50) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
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
                    this.OnValueKeyChanging(value);
                    this.SendPropertyChanging();
                    this._ValueKey = value;
                    this.SendPropertyChanged("ValueKey");
                    this.OnValueKeyChanged();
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
                    this.OnValueNameChanging(value);
                    this.SendPropertyChanging();
                    this._ValueName = value;
                    this.SendPropertyChanged("ValueName");
                    this.OnValueNameChanged();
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
                    this.OnValueDescriptionChanging(value);
                    this.SendPropertyChanging();
                    this._ValueDescription = value;
                    this.SendPropertyChanged("ValueDescription");
                    this.OnValueDescriptionChanged();
                }
            }
        }

		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}

	[global::System.Data.Linq.Mapping.TableAttribute(Name="beldavik.tb_BELDAVIK_SitePermissions")]
	public partial class tb_BELDAVIK_SitePermissions : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private string _NTUserID;
		
		private int _PermissionsMask;

		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		#region Extensibility Method Definitions
		partial void OnCreated();
		partial void OnNTUserIDChanging(string value);
		partial void OnNTUserIDChanged();
		partial void OnPermissionsMaskChanging(int value);
		partial void OnPermissionsMaskChanged();
		#endregion

		public tb_BELDAVIK_SitePermissions()
		{
			OnCreated();
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_NTUserID", DbType="VarChar(50) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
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
                    this.OnNTUserIDChanging(value);
                    this.SendPropertyChanging();
                    this._NTUserID = value;
                    this.SendPropertyChanged("NTUserID");
                    this.OnNTUserIDChanged();
                }
            }
        }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PermissionsMask", DbType="Int NOT NULL")]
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
					this.OnPermissionsMaskChanging(value);
					this.SendPropertyChanging();
					this._PermissionsMask = value;
					this.SendPropertyChanged("PermissionsMask");
					this.OnPermissionsMaskChanged();
				}
			}
		}

		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
#pragma warning restore 1591
