using System;
using System.Data;
using System.Threading;
using System.IO;
using System.Runtime.CompilerServices;

namespace Dalmevan.Xbase.Core
{
    /// <summary>
    /// Class <c>XDB</c> is a class wrapper for a dataset object.
    ///  Only 1 copy of a dataset is loaded into memory at a time.
    ///  The DataSet is a synchronized singleton.
    /// </summary>
    public class XDB
    {
        /// <summary>
        /// <c>db</c> is a XDB object, is &#34;this&#34; object.
        /// </summary>
        private static XDB db;
        /// <summary>
        /// <c>DBpath</c> is a string, current database path.
        /// </summary>
        private string DBpath;
        /// <summary>
        /// <c>Data</c> is a DataSet object that stores datatables.
        /// </summary>
        private DataSet Data;
        /// <summary>
        /// <c>TransOpen</c> is a bool that holds whether 
        /// a transaction is in progress or has cycled.
        /// </summary>
        private bool TransOpen;
        /// <summary>
        /// <c>joinT</c> is a thread.
        ///  Only one thread can use the object at a time
        ///  by subscribing to a thread, due to controller demands.
        /// </summary>
        private Thread joinT;

        /// <summary>
        /// Constructor loading the database from disk.
        /// </summary>
        private XDB(string Dbpath)
        {
            // The only XDB instance is created from GetDB, and the file is read with its embedded
            // schema so column types match what WriteData saves.
            lock (this)
            {
                DBpath = Dbpath;
                Data = new DataSet();
                Data.ReadXml(Dbpath, XmlReadMode.ReadSchema);
            }
        }
        /// <summary>
        /// Join with a thread.
        /// </summary>
        public void Join(Thread T)
        {
            lock (this)
            {
                // This thread becomes the only one allowed through the guarded members below.
                // Until Join is called, joinT is null and those members throw
                // NullReferenceException.
                joinT = T;
            }
        }
        /// <summary>
        /// Unsubscribe from a thread.
        /// </summary>
        public void Goout()
        {
            lock (this)
            {
                // The new thread is never started, so it equals no caller's CurrentThread. Every
                // guarded member then does nothing or returns null until Join is called again.
                joinT = new Thread(NOP);
            }
        }
        /// <summary>
        /// No Operation thread to unsubscribe from controlling thread.
        /// </summary>
        private void NOP()
        {                    
        }
        /// <summary>
        /// Class Factory to return database or create one.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static XDB GetDB(string DBPath)
        {
            if (db != null)
            {
                // The path is compared as an exact string. The same file reached by a differently
                // written path goes through ChangeDB.
                if (DBPath.Equals(db.DBpath))
                    return db;
                else
                {
                    db.ChangeDB(DBPath);
                    return db;
                }
            }
            else
            {
                db = new XDB(DBPath);
                return db;
            }
        }
        /// <summary>
        /// Flushes dataset to disk in a new thread.
        /// </summary>
        public void Flush() 
        {
            // A call from any thread other than the joined one does nothing.
            if (joinT.Equals(Thread.CurrentThread))
            {
                Thread SaveT;

                lock (this)
                {
                    SaveT = new Thread(WriteData);
                    // The save runs on its own thread, and Flush waits for it, so the file is
                    // written before the store changes again or another save starts.
                    SaveT.Start();
                    SaveT.Join();
                }
            }
        }
        /// <summary>
        /// Writes a dataset's data to disk.
        /// </summary>
        private void WriteData() 
        {
            // The schema is written with the data so the constructor's ReadSchema load restores
            // the column types.
            Data.WriteXml(DBpath, XmlWriteMode.WriteSchema);  
        }
        /// <summary>
        /// Changes to a new database.
        /// </summary>
        public void ChangeDB(string Dbpath)
        {
            lock (this)
            {
                DBpath = Dbpath;
                // A new DataSet is made, so only the new file's tables and rows are loaded.
                Data = new DataSet();
                Data.ReadXml(Dbpath);
            }
        }
        /// <summary>
        /// Flushes DB to disk if max age is exceeded.
        /// </summary>
        public void DoChange()
        {
            if (joinT.Equals(Thread.CurrentThread))
            {
                lock (this)
                {
                    DateTime now = DateTime.Now;
                    // The file's last write time is the age reference. Suppose the file was last
                    // written at minute 0. A call at minute 6 flushes, and a call at minute 4 does
                    // not.
                    DateTime old = File.GetLastWriteTime(DBpath);

                    /* 5 Minute Max Age to avoid conflicting writes
                       to disk by controller rest of this program does
                       its thing in the meantime. */
                    if (now > old.AddMinutes(5))
                        Flush();
                }    
            }
        }
        /// <summary>
        /// Gets the DataSet from this.
        /// </summary>
        public DataSet DATA
        {
            get
            {
                // The loop runs at most once, because return leaves it. It works as an if, and any
                // other thread gets null.
                while (joinT.Equals(Thread.CurrentThread))
                {
                    lock (this) { return Data; }
                }
                return null;
            }
            set
            {
                // Assignment from a thread that is not joined is silently ignored.
                while (joinT.Equals(Thread.CurrentThread))
                {
                    lock (this) { Data = value; }
                    break;
                }
            }
        }
        /// <summary>
        /// Starts a Transaction on a database.
        /// </summary>
        public void StartTranscation()
        {
            while (joinT.Equals(Thread.CurrentThread))
            {
                lock (this)
                {
                    // AcceptChanges makes the current state the baseline. A later RollBack returns
                    // to this point, and any changes made before it can no longer be rejected.
                    Data.AcceptChanges();
                    TransOpen = true;                 
                }
                break;
            }
        }
        /// <summary>
        /// Commits a database transaction in memory
        /// and ends transaction.
        /// </summary>
        public void Commit()
        {
            while (joinT.Equals(Thread.CurrentThread))
            {
                lock (this)
                {
                    // The changes become the new baseline in memory only. Nothing reaches disk
                    // until Flush or DoChange writes it.
                    Data.AcceptChanges();
                    TransOpen = false;               
                }
                break;
            }
        }
        /// <summary>
        /// Rolls back a database transaction in memory
        /// without affecting data on disk.
        /// </summary>
        public void RollBack()
        {
            while (joinT.Equals(Thread.CurrentThread))
            {
                lock (this)
                {                  
                    // RejectChanges restores every row to the state set by the last AcceptChanges.
                    Data.RejectChanges();
                    TransOpen = false;                  
                }
                break;
            }
        }      
    }
}
