/*
 * Holds a database path and, once Init runs, the XDB store for it. BeginTranscation keeps this
 * object's monitor held until Commit or RollBack, so those calls must come from the same thread,
 * in that order.
 */
using System;
using System.ComponentModel;
using Dalmevan.Xbase.Core;
namespace Dalmevan.Xbase
{
    /// <summary>
    /// Connection 的摘要说明。
    /// </summary>
    public class xConnection
    {
        string dbpath;
        /// <summary>
        /// Null until Init, so DisConnect and the transaction methods need Init first.
        /// </summary>
        XDB DB;
        [Category("空构造器")]
        public xConnection()
        {
        }
        [Category("输入绝对路径字符串的构造器")]
        public xConnection(string DBpath)
        {
            dbpath = DBpath;
        }
        [Category("设置数据库路径的属性")]
        public string DataPath
        {
            get { return dbpath; }
            // Changing the path does not replace DB until Init is called again.
            set { dbpath = value; }
        }

        [Category("初始化数据库设置")]
        public void Init()
        {
            lock (this)
            {
                this.DB = XDB.GetDB(dbpath);
            }
        }
        [Category("清除内存数据库并刷新硬盘记录")]
        public void DisConnect()
        {
            lock (this)
            {
                this.DB.Join(System.Threading.Thread.CurrentThread);
                this.DB.Flush();
                this.DB.Goout();
            }
        }

        [Category("开始事务")]
        public void BeginTranscation()
        {
            try
            {
                // The monitor is not released on success. Other threads locking this connection
                // wait until Commit or RollBack exits it.
                System.Threading.Monitor.Enter(this);
                DB.Join(System.Threading.Thread.CurrentThread);
                DB.StartTranscation();
            }
            catch (Exception e)
            {
                // On failure the store is released and the monitor exited before rethrowing, so
                // nothing stays held.
                DB.Goout();
                System.Threading.Monitor.Exit(this);
                throw (e);
            }
        }
        [Category("提交事务")]
        public void Commit()
        {
            // The store is joined again, since every xCommand call ends with Goout. It is released
            // and the monitor exited only after the commit returns.
            DB.Join(System.Threading.Thread.CurrentThread);
            DB.Commit();
            DB.Goout();
            System.Threading.Monitor.Exit(this);
        }
        [Category("回滚事务")]
        public void RollBack()
        {
            try
            {
                // Follows the same Join, act, Goout, Exit order as Commit.
                DB.Join(System.Threading.Thread.CurrentThread);
                DB.RollBack();
                this.DB.Goout();
                System.Threading.Monitor.Exit(this);
            }
            catch (Exception e)
            {
                this.DB.Goout();
                System.Threading.Monitor.Exit(this);
                throw (e);

            }
        }
    }
}
