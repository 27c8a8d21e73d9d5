/*
 * Keeps configuration name-value pairs in a database reached through stored procedures, with an
 * in-memory cache of the raw value strings in front of it. Reads check the cache under its lock
 * and convert the string to the requested type with TypeConverter on every call; on a miss they
 * query the database, convert, and cache the string. Writes and deletes go to the database; on
 * success a write replaces the cache entry, and a write or delete raises eConfigChanged. Values of
 * 1024 characters or more are never cached, so every read of such a value goes to the database.
 * The password helpers wrap DES encryption around the same get and set paths.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FENROBEX.DBFramework;
using FENROBEX.DBFramework.StoredProcedures;

namespace FENROBEX.DAL.Database
{
    /// <summary>
    /// 处理配置信息的类
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    public class Configuration : DbDALComponent, IConfiguration
    {//配置信息是一个名称-值对
        //定义缓存中允许存储的参数的最大长度,1024个字符
        #region 常量

        private const int MAX_PARAMETER_SIZE_IN_CACHE = 1024;

        #endregion

        #region 构造函数

        /// <summary>
        /// Construct an Configuration Instance
        /// </summary>
        protected internal Configuration(DbDAL Parent)
            : base(Parent)
        {
            // This dictionary is also the lock object for every cache access. It uses the default
            // case-sensitive ordinal comparer, so "Foo" and "foo" are separate entries.
            _ConfigurationCache = new Dictionary<string, string>();
        }

        #endregion

        #region 异常
        /// <summary>
        /// 利用数据给定的Name无法找到指定的配置信息时抛出此异常
        /// </summary>
        public class ConfigurationInfoNotFoundException : Exception
        {
            /// <summary>
            /// Constructs a new Instance
            /// </summary>
            /// <param name="Name">配置名称</param>
            public ConfigurationInfoNotFoundException(string Name)//配置名称
                : base(string.Format("The configuration information named '{0}' could not be found", Name))
            {

            }
        }

        /// <summary>
        /// 当配置值无法被转换为类型T时抛出此异常
        /// </summary>
        public class ConfigValueInvalidCastException : InvalidCastException
        {
            /// <summary>
            /// Constructs a new Instance
            /// </summary>
            /// <param name="ParameterName">参数</param>
            /// <param name="ParameterValue">参数值</param>
            /// <param name="TargetType">参配置类型</param>
            /// <param name="InnerException">内部错误信息</param>
            public ConfigValueInvalidCastException(string ParameterName, string ParameterValue, Type TargetType, Exception InnerException)
                : base(string.Format("Could not convert configuration parameter '{0}' to type '{1}'. The parameter value is:{2}", ParameterName, TargetType.ToString(), ParameterValue), InnerException)
            {

            }
        }
        #endregion

        //从数据库取出对应配置信息
        #region GetConfiguration

        /// <summary>
        /// Get configration information. IF the specific config is not found in database,
        /// stored the default value in cache
        /// </summary>
        public T GetConfiguration<T>(string Name, T DefaultValue)
        {
            // Only a missing entry falls back to the default. Conversion errors and database
            // errors still propagate.
            try
            {
                return this.GetConfiguration<T>(Name);
            }
            catch (ConfigurationInfoNotFoundException)
            {
                // The default is stored as an invariant-culture string. Later calls without a
                // default then return it from the cache and skip the database until the entry is
                // removed or the cache is cleared.
                this.AddToCache(Name, DefaultValue);
                return DefaultValue;
            }
        }

        /// <summary>
        /// Get configration information.
        /// </summary>
        public T GetConfiguration<T>(string Name)
        {
            // An empty name also raises ArgumentNullException.
            if (string.IsNullOrEmpty(Name))
            {
                throw new ArgumentNullException("Name");
            }

            // This cache read takes the same lock as the writers, so it cannot overlap an
            // AddToCache or ClearCache on another thread.
            string CachedEntry;
            bool IsCached;
            lock (_ConfigurationCache)
            {
                IsCached = _ConfigurationCache.TryGetValue(Name, out CachedEntry);
            }
            // The cached string is not typed, so one entry such as "5" can be read as int on one
            // call and as string on another.
            if (IsCached)
            {
                try
                {
                    return TypeConverter.Convert<T>(CachedEntry);
                }
                catch (InvalidCastException ex)
                {
                    throw new ConfigValueInvalidCastException(Name, CachedEntry, typeof(T), ex);
                }
            }

            // The connection is opened explicitly, and the finally block closes it on every path,
            // including the not-found and cast exceptions.
            using (DataAgent Agent = Parent.NewDataAgent())
            {
                Agent.OpenConnection();
                //查询数据库中是否已有配置信息
                try
                {
                    //调用存储过程获取配置信息
                    StoredProcedure CMD = new StoredProcedure("Conf_Configurations_Get");
                    //将配置名传入过程参数中
                    CMD.Parameters.AddInputParam("ConfName", 255, Name);
                    //返回配置信息
                    using (System.Data.Common.DbDataReader Reader = Agent.ExecuteReader(CMD))
                    {
                        //返回的信息判断
                        if (Reader.HasRows)
                        {
                            // Only the first row is read, even if the procedure returns more than
                            // one.
                            Reader.Read();
                            //值判断，如果为空直接返回异常信息
                            if (Reader["conf_value"] == DBNull.Value)
                            {
                                // A row whose value is NULL counts as missing, so the overload
                                // that takes a default returns that default.
                                throw new ConfigurationInfoNotFoundException(Name);
                            }
                            //如果不为空，将值取出放入Value(VALUE仅仅是临时保存的值)中
                            string ReadName = Reader["conf_name"].ToString();
                            string Value = (string)Reader["conf_value"];
                            T ReturnResult;
                            try
                            {
                                ReturnResult = TypeConverter.Convert<T>(Value);
                            }
                            catch (InvalidCastException ex)
                            {
                                // The message uses the name from the returned row, while the cache
                                // entry below is keyed by the requested Name.
                                throw new ConfigValueInvalidCastException(ReadName, Value, typeof(T), ex);
                            }
                            //调用AddToCache方法,把返回值放入缓存中
                            AddToCache(Name, Value);
                            // The string overload of AddToCache is chosen here, so the raw
                            // database text is cached and not the converted result.
                            return ReturnResult;
                        }
                        //数据库中如果无输入的配置项，抛出异常信息
                        throw new ConfigurationInfoNotFoundException(Name);
                    }
                }
                finally
                {
                    Agent.CloseConnection();
                }
            }
        }

        /// <summary>
        /// 密码的取得
        /// </summary>
        public T GetEncryptePassword<T>(string Name)
        {
            // This read goes through the cache, so the cache holds the encrypted text and never
            // the decrypted password.
            string Value = GetConfiguration<string>(Name);//从数据库中取出保存的密码
            string ReturnValue = string.Empty;

            // An empty or null stored value is not decrypted. An empty string is passed to the
            // conversion instead.
            if (!string.IsNullOrEmpty(Value))
            {//密码不请空
                ReturnValue = FENROBEX.Server.Common.Security.Encryption.DecryptDataWithDES(Value);//对密码进行解码，得到解码后的密码
            }

            try
            {
                return TypeConverter.Convert<T>(ReturnValue);
            }
            catch (InvalidCastException ex)
            {
                throw new ConfigValueInvalidCastException(Name, ReturnValue, typeof(T), ex);
            }
        }

        #endregion

        //设置对应的配置信息
        #region SetConfiguration
        /// <summary>
        /// 设置配置信息
        /// </summary>
        /// <param name="Name">配置名</param>
        /// <param name="Value">配置值</param>
        public bool SetConfiguration<T>(string Name, T Value)
        {
            if (string.IsNullOrEmpty(Name))
            {
                throw new ArgumentNullException("Name");
            }
            //配置值与缓存中的值相同时直接返回，
            //可以减少不必要的SQL语句被执行
            string CachedValue;
            // A write is skipped only when Value.ToString() matches the cached string exactly.
            // Cached values use the invariant culture, but ToString uses the current culture, so a
            // number such as 1.5 can differ and cause a write. A null Value throws
            // NullReferenceException here, or at the ConfValue parameter when the name is not
            // cached. The cache read takes the same lock as the writers.
            bool IsCached;
            lock (_ConfigurationCache)
            {
                IsCached = _ConfigurationCache.TryGetValue(Name, out CachedValue);
            }
            if (IsCached && Value.ToString() == CachedValue)
            {
                return true;
            }
            using (DataAgent Agent = Parent.NewDataAgent())
            {
                StoredProcedure CMD = new StoredProcedure("Conf_Configurations_Set");
                CMD.Parameters.AddInputParam("ConfName", 255, Name);
                // A size of int.MaxValue puts no length limit on the value parameter.
                CMD.Parameters.AddInputParam("ConfValue", int.MaxValue, Value.ToString());

                // When no rows are affected, false is returned and neither the cache nor the
                // listeners are touched.
                if (Agent.ExecuteNonQuery(CMD) > 0)
                {//存储过程执行成功后，清缓存中原信息，并且将新的配置信息添加入缓存中
                    //如果存在则清除原信息
                    // The old entry is removed first, under the cache lock, so a new value of 1024
                    // characters or more leaves no stale cached value behind.
                    RemoveFromChach(Name);
                    //将新的配置信息添加入缓存
                    AddToCache(Name, Value);
                    //通知配置修改
                    NotifyConfigChanged(Name, Value.ToString());

                    // Listeners receive Value.ToString() in the current culture, while the cache
                    // holds the invariant-culture string.
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// 设置加密信息
        /// </summary>
        public bool SetEncryptePassword(string Name, string Value)
        {
            // The ciphertext is what gets stored and cached, and it is also what SetConfiguration
            // compares with the cached value.
            string EncryptedValue = FENROBEX.Server.Common.Security.Encryption.EncryptDataWithDES(Value);
            return SetConfiguration<string>(Name, EncryptedValue);
        }

        #endregion

        //删除指定的配置信息
        #region DeleteConfiguration
        /// <summary>
        /// 删除配置信息
        /// </summary>
        /// <param name="Name">配置名</param>
        public bool DeleteConfiguration(string Name)
        {
            if (string.IsNullOrEmpty(Name))
            {
                throw new ArgumentNullException("Name");
            }

            // The cache entry is dropped before the database delete. Even if no row is deleted,
            // the next read goes to the database.
            lock (_ConfigurationCache)
            {//清除指定的缓存信息
                _ConfigurationCache.Remove(Name);
            }

            using (DataAgent Agent = Parent.NewDataAgent())
            {
                //删除数据库中对应信息
                StoredProcedure CMD = new StoredProcedure("Conf_Configurations_Delete");
                CMD.Parameters.AddInputParam("ConfName", 255, Name);

                if (Agent.ExecuteNonQuery(CMD) > 0)
                {//删除配置完毕后发送配置修改通知
                    // Listeners see a deleted entry as an empty new value.
                    NotifyConfigChanged(Name, string.Empty);
                    return true;
                }
                return false;
            }
        }
        #endregion

        #region Cache Manage
        /// <summary>
        /// Loads every row with a non-NULL value into the cache without clearing it first. Existing
        /// entries are overwritten, and entries missing from the database stay. Values of 1024
        /// characters or more are left out, and any cached entry with that name is removed.
        /// </summary>
        public void PopulateCache()
        {
            using (DataAgent Agent = Parent.NewDataAgent())
            {
                Agent.OpenConnection();
                try
                {
                    StoredProcedure CMD = new StoredProcedure("Conf_Configurations_GetAll");

                    using (System.Data.Common.DbDataReader Reader = Agent.ExecuteReader(CMD))
                    {
                        while (Reader.Read())
                        {
                            if (Reader["conf_value"] != DBNull.Value)
                            {
                                string Name = Reader["conf_name"].ToString();
                                string Value = (string)Reader["conf_value"];
                                AddToCache(Name, Value);
                            }
                        }
                    }
                }
                finally
                {
                    Agent.CloseConnection();
                }
            }
        }

        /// <summary>
        /// 清除缓存
        /// </summary>
        public void ClearCache()
        {
            lock (_ConfigurationCache)
            {
                _ConfigurationCache.Clear();
            }
        }

        #endregion

        #region Cache Helper Methods

        /// <summary>
        /// 根据判断条件添加信息如果超长不添加缓存中仅仅更改信息
        /// </summary>
        /// <param name="Name"></param>
        /// <param name="Value"></param>
        protected void AddToCache<T>(string Name, T Value)
        {
            string StringValue = null;
            if (Value != null)
            {
                // The invariant culture keeps cached text independent of the thread's culture, for
                // example 1.5 becomes "1.5" and not "1,5".
                StringValue = Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture);
            }
            AddToCache(Name, StringValue);

        }

        /// <summary>
        /// 添加缓存
        /// </summary>
        /// <param name="Name">配置项名</param>
        /// <param name="Value">配置项值</param>
        private void AddToCache(string Name, string Value)
        {
            lock (_ConfigurationCache)
            {
                // A null value is cached as null. A 1023-character value is cached, but a
                // 1024-character value removes any existing entry, so a stale value is never
                // served.
                if ((Value == null) || (Value.Length < MAX_PARAMETER_SIZE_IN_CACHE))
                {
                    _ConfigurationCache[Name] = Value;
                }
                else
                {
                    _ConfigurationCache.Remove(Name);
                }
            }
        }

        /// <summary>
        /// A null or empty name is ignored and does not take the lock.
        /// </summary>
        private void RemoveFromChach(string Name)
        {
            if (!string.IsNullOrEmpty(Name))
            {
                lock (_ConfigurationCache)
                {
                    _ConfigurationCache.Remove(Name);
                }
            }
        }

        #endregion

        /// <summary>
        /// 存放配置信息的缓存
        /// </summary>
        private Dictionary<string, string> _ConfigurationCache;

        #region Notify the modified config info

        /// <summary>
        /// 配置信息修改的触发函数
        /// </summary>
        /// <param name="ConfigParma"></param>
        /// <param name="NewValue"></param>
        public delegate void ConfigChangedHandler(object o, string ConfigParma, string NewValue);

        /// <summary>
        /// 配置信息修改的触发事件
        /// </summary>
        public event FENROBEX.DAL.Database.ConfigChangedHandler eConfigChanged;

        /// <summary>
        /// 配置修改通知
        /// </summary>
        /// <param name="ConfigParma"></param>
        /// <param name="NewValue"></param>
        protected void NotifyConfigChanged(string ConfigParma, string NewValue)
        {
            // Handlers run synchronously on the caller's thread, after the database change has
            // succeeded. An exception from a handler therefore reaches the caller of
            // SetConfiguration or DeleteConfiguration even though the change is already stored.
            if (eConfigChanged != null)
            {
                eConfigChanged(this, ConfigParma, NewValue);
            }
        }
        #endregion
    }
}
