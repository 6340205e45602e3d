/*
 * Maps object operations onto tables and rows held in the store that XDB.GetDB returns for a
 * database path. Each operation locks this command and calls Join with the current thread. It then
 * works on db.DATA through Common helpers, calls Flush after schema changes or DoChange after row
 * changes, and finally calls Goout. Each catch block also calls Goout before rethrowing, so Join
 * and Goout stay paired on both paths. The store must be set by a constructor, connection or
 * DBpath before any operation.
 */
using System;
using System.Data;
using System.ComponentModel;
using System.Data.Common;
using Dalmevan.Xbase.Core;
namespace Dalmevan.Xbase
{
    /// <summary>
    /// xCommand 的摘要说明。
    /// </summary>
    public class xCommand
    {

        //基本数据
        XDB db;
        /// <summary>
        /// Stays null when the path constructor is used, so the connection getter then returns
        /// null.
        /// </summary>
        xConnection cnn;

        [Category("用xConnection作参数的构造器")]
        public xCommand(xConnection connection)
        {
            lock (this)
            {
                // A null connection throws NullReferenceException here, before either field is
                // set.
                db = XDB.GetDB(connection.DataPath);
                cnn = connection;
            }
        }
        [Category("用数据库路径作参数的构造器")]
        public xCommand(string DBpath)
        {
            lock (this)
            {
                db = XDB.GetDB(DBpath);
            }
        }
        /// <summary>
        /// Both fields stay null, so every operation throws NullReferenceException until connection
        /// or DBpath is assigned.
        /// </summary>
        [Category("空构造器")]
        public xCommand()
        {
        }
        [Category("设置连接对象")]
        public xConnection connection
        {
            get { lock (this) { return this.cnn; } }
            set
            {
                lock (this)
                {
                    // Both fields change under the same lock, so another caller locking this
                    // instance never sees a store and connection from different paths.
                    this.db = XDB.GetDB(value.DataPath);
                    this.cnn = value;
                }
            }
        }
        [Category("设置数据库路径")]
        public string DBpath
        {
            set
            {
                lock (this)
                {
                    // A new xConnection is built from the path. The connection getter then returns
                    // this new object, and its Init has not been called.
                    this.cnn = new xConnection(value);
                    this.db = XDB.GetDB(cnn.DataPath);
                }
            }
        }

        [Category("创建对象组")]
        public void Create(object ObjectGroup)
        {
            lock (this)
            {
                try
                {
                    this.db.Join(System.Threading.Thread.CurrentThread);
                    // The table is built from the property and type lists read from the object,
                    // together with its class name, inside the store's DATA.
                    Common.CreateTable(Common.GetPropertyList(ObjectGroup), Common.GetTypeList(ObjectGroup), Common.GetClassName(ObjectGroup), this.db.DATA);
                    // Schema changes are written with Flush, while row changes below use DoChange
                    // instead.
                    this.db.Flush();
                    this.db.Goout();
                }
                catch (Exception e)
                {
                    // Goout runs before the rethrow so a failed call does not leave this thread
                    // joined.
                    this.db.Goout();
                    throw (e);
                }
            }
        }
        [Category("删除对象组")]
        public void drop(object ObjectGroup)
        {
            lock (this)
            {
                try
                {
                    this.db.Join(System.Threading.Thread.CurrentThread);
                    Common.DeleteTable(Common.GetClassName(ObjectGroup), this.db.DATA);
                    this.db.Flush();
                    this.db.Goout();
                }
                catch (Exception e)
                {
                    this.db.Goout();
                    throw (e);
                }
            }
        }
        [Category("增加一个对象属性")]
        public void Alert(object ObjectGroup, string Column)
        {
            lock (this)
            {
                try
                {
                    this.db.Join(System.Threading.Thread.CurrentThread);
                    // Adds one column, named by Column, to the table found through the object's
                    // class name.
                    Common.AddColumns(Common.GetClassName(ObjectGroup), Column, this.db.DATA);
                    this.db.Flush();
                    this.db.Goout();
                }
                catch (Exception e)
                {
                    this.db.Goout();
                    throw (e);
                }
            }
        }
        [Category("通过过滤条件比如：ID=5 筛选出符合条件的对象")]
        public object[] Select(string Query, string Sort, object target)
        {
            lock (this)
            {
                try
                {
                    this.db.Join(System.Threading.Thread.CurrentThread);
                    object[] result;
                    // Query is a row filter such as "ID=5", and target selects the table. With
                    // Query "ID=5" and Sort "", only rows whose ID is 5 come back, in no requested
                    // order.
                    DataRow[] drs = Common.FindRow(this.db.DATA, target, Sort, Query);
                    // Gives one object per matched row. No matches gives an empty array, not null.
                    result = new object[drs.Length];
                    for (int i = 0; i < drs.Length; i++)
                        result[i] = Common.RowToObject(drs[i], target);
                    // Select only reads, so neither Flush nor DoChange is called.
                    this.db.Goout();
                    return result;
                }
                catch (Exception e)
                {
                    this.db.Goout();
                    throw (e);
                }
            }
        }

        [Category("插入一个对象到对象组")]
        public void Insert(object data)
        {
            lock (this)
            {
                try
                {
                    this.db.Join(System.Threading.Thread.CurrentThread);
                    Common.AddRow(this.db.DATA, data);


                    this.db.DoChange();


                    this.db.Goout();
                }
                catch (Exception e)
                {
                    this.db.Goout();
                    throw (e);
                }
            }
        }
        [Category("更新符合筛选条件的所有对象")]
        public void Update(object data, string Query)
        {
            lock (this)
            {
                try
                {
                    this.db.Join(System.Threading.Thread.CurrentThread);
                    // An empty sort is passed because the order of edits has no effect. Every
                    // matched row is edited, so a Query matching three rows changes all three with
                    // data's values.
                    DataRow[] drs = Common.FindRow(this.db.DATA, data, "", Query);

                    foreach (DataRow dr in drs)
                        Common.EditRow(dr, data);

                    this.db.DoChange();

                    this.db.Goout();
                }
                catch (Exception e)
                {
                    this.db.Goout();
                    throw (e);
                }
            }
        }

        [Category("删除符合筛选条件的所有对象")]
        public void Delete(object target, string Query)
        {
            lock (this)
            {
                try
                {
                    this.db.Join(System.Threading.Thread.CurrentThread);
                    // FindRow returns an array, so calling Delete while looping does not change
                    // the sequence being iterated.
                    foreach (DataRow dr in Common.FindRow(this.db.DATA, target, "", Query))
                    {
                        dr.Delete();
                    }


                    // DoChange runs once after all matched rows are deleted, not once per row.
                    this.db.DoChange();


                    this.db.Goout();
                }
                catch (Exception e)
                {
                    this.db.Goout();
                    throw (e);
                }
            }
        }

    }
}
