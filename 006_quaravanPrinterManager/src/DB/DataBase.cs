namespace quaravan.PrinterManager.DB {
    using System;
    using System.Net.NetworkInformation;

    public class DataBase {

        /// <summary>
        /// Public and unsynchronised; LockDB and GetLock just set and read it.
        /// </summary>
        public static bool dbLock = false;

        /////******************************************** 
        ///// Lock or Unlock data base access of printers 
        /////******************************************** 
        public static void LockDB( Boolean lockDB ) {
            dbLock = lockDB;
        } // end lockDB 

        /////*********************************
        ///// Return the data base lock state
        /////*********************************
        public static bool GetLock() {
            return dbLock;
        } // end GetLock

        /// <summary>
        /// Null until RegisterConfigPMFactory runs.
        /// </summary>
        public static IConfigFactory ConfigPMFactory { get; private set; }
        public static IConfigFactory ConfigIppFactory { get; private set; }

        /// <summary>
        /// Both stores are set together; passing null for either clears it.
        /// </summary>
        public static void RegisterConfigPMFactory(IConfigFactory configPMFactory, IConfigFactory configIppFactory){
            DataBase.ConfigPMFactory = configPMFactory;
            DataBase.ConfigIppFactory = configIppFactory;
        }
    } // end of Data Base class
} // end of Namespace
