/*
 * Resolves effective print settings for a job or user on a device by combining flags from the
 * user, the user's department and the device. Job overloads first resolve the user, preferring the
 * print record's user over the job owner, and then follow the same logic as the user overloads.
 * Three combining rules are used: an OR that weighs the device for force and mono flags, an OR of
 * user and department only for low-paper handling, and a first-true cascade of user, department
 * and device for quick print and keep-job options. Duplex mode uses a similar first-match cascade.
 * Lookups go through the DataBase factories, and most helpers log exceptions and fall back to null
 * or false.
 */
using quaravan.Core.DB;
using quaravan.Core.Log;
using quaravan.ToolBox.Misc;
using System;

namespace quaravan.Core.Util.Checker
{
    /// <summary>
    /// All members are static and the class keeps no state, so each call queries users and
    /// departments again.
    /// </summary>
    internal sealed class PrintSettingsChecker
    {
        /// <summary>
        /// The print record's PrintUserOid wins over the job's own UserOid when a print record
        /// exists. A null job, or a lookup exception (which is logged), yields null.
        /// </summary>
        private static IUser GetUserFromJob(IJob job)
        {
            try
            {
                if (job != null)
                {
                    if (job.PrintOrNull != null)
                    {
                        return DataBase.UserFactory.FindByOID(job.PrintOrNull.PrintUserOid);
                    }
                    else
                    {
                        return DataBase.UserFactory.FindByOID(job.UserOid);
                    }
                }                
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
            }
            return null;
        }

        /// <summary>
        /// Returns null for a null user or a user without DepartmentId, so callers can pass in a
        /// failed user lookup directly. Lookup exceptions are logged and also give null.
        /// </summary>
        public static IDepartment GetDepartmentForUser(IUser user)
        {
            try
            {
                if (user != null && user.DepartmentId != null)
                {
                    return DataBase.DepartmentFactory.FindByOID(user.DepartmentId);
                }
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
            }
            return null;
        }
        /// <summary>
        /// A null device or a throwing selector gives false, so a missing device never enforces a
        /// setting. CheckForAll passes a Func&lt;IPrintSettings, bool&gt; here, which fits through
        /// delegate contravariance because IDevice converts to IPrintSettings.
        /// </summary>
        private static bool CheckForDevice(IDevice device, Func<IDevice, bool> getProperty)
        {
            bool noPropertyFound = false;
            try
            {
                if (device != null)
                {
                    noPropertyFound = getProperty(device);
                }
                return noPropertyFound;

            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return false;
            }

        }

        /// <summary>
        /// Checks the properties for following order: primary check on user,
        /// secondary check at department, tertary check at device.
        /// Returns directly, if one check is true.
        /// </summary>
        /// <param name="user"></param>
        /// <param name="device"></param>
        /// <param name="userPropertyCheck">The specified property check at user</param>
        /// <param name="departmentPropertyCheck">The specified property check at department</param>
        /// <param name="devicePropertyCheck">The specified property check at device</param>
        /// <returns>true, if the given setting is lovable at user, department or device, else false</returns>
        private static bool CheckForUserAndDevice(IUser user, IDevice device, Func<IUser, bool> userPropertyCheck, Func<IDepartment, bool> departmentPropertyCheck, Func<IDevice, bool> devicePropertyCheck)
        {

            // The first level whose check is true wins, and later levels are not queried. This
            // method has no try/catch, so an exception from a check or its property path reaches
            // the caller.
            if (user != null && userPropertyCheck(user))
            {
                return true;
            }

            //user settings doesnt apply, check department
            IDepartment department = GetDepartmentForUser(user);

            if (department != null)
            {
                if (departmentPropertyCheck(department))
                {
                    return true;
                }
            }

            //user and department properties doesnt apply, check device
            if (device != null)
            {
                if (devicePropertyCheck(device))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Returns true when either the user or the user's department has the flag set. Both sides
        /// are evaluated, so the department is fetched even when the user flag is already true. A
        /// null user yields false, and a logged exception also yields false.
        /// </summary>
        private static bool CheckForUserAndDepartment(IUser user, Func<IPrintSettings, bool> getProperty)
        {
            bool noPropertyUserFound = false;
            bool noPropertyDepartmentFound = false;

            try {
                if (user != null)
                {
                    noPropertyUserFound = getProperty(user);
                    if (user.DepartmentId != null)
                    {
                        IDepartment department = DataBase.DepartmentFactory.FindByOID(user.DepartmentId);
                        if(department != null)
                        {
                            noPropertyDepartmentFound = getProperty(department);
                        }
                    }
                }

                return noPropertyUserFound || noPropertyDepartmentFound;

            }catch(Exception ex)
            {
                Logger.Management().Error(ex);
                return false;
            }
            
        }

        /// <summary>
        /// Resolves the user the same way as GetUserFromJob. A null job leaves user null, so only
        /// the device flag can then produce true.
        /// </summary>
        private static bool CheckForAll(IJob job, IDevice device, Func<IPrintSettings, bool> getProperty)
        {
            try
            {
                IUser user = null;
                if (job != null)
                {
                    if (job.PrintOrNull != null)
                    {
                        user = DataBase.UserFactory.FindByOID(job.PrintOrNull.PrintUserOid);
                    }
                    else
                    {
                        user = DataBase.UserFactory.FindByOID(job.UserOid);
                    }
                }
                return CheckForAll(user, device, getProperty);
            }
            catch(Exception ex)
            {
                Logger.Management().Error(ex);
                return false;
            }
        }
        /// <summary>
        /// Combines the device flag with the user-or-department result from
        /// CheckForUserAndDepartment.
        /// </summary>
        private static bool CheckForAll(IUser user, IDevice device, Func<IPrintSettings, bool> getProperty)
        {
            bool noPropertyUserFound = false;
            bool noPropertyDeviceFound = false;
            bool deviceNotNull = false;
            try { 
                if (device != null)
                {
                    deviceNotNull = true;
                    noPropertyDeviceFound = CheckForDevice(device, getProperty);
                }
                
                if(user != null)
                {
                    noPropertyUserFound = CheckForUserAndDepartment(user, getProperty);
                }

                // This parses as (deviceNotNull && userOrDepartment) || deviceFlag, because &&
                // binds tighter than ||. Traced: a device with the flag true gives true; a device
                // with the flag false plus a user flag true gives true; a null device gives false
                // even when the user flag is true.
                return deviceNotNull && noPropertyUserFound || noPropertyDeviceFound;

            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return false;
            }

        }

        /// <summary>
        /// Walks user, then department, then device. At each level, DefaultDuplex beats
        /// DefaultSimplex, and the next level is consulted only when neither flag is set. Example:
        /// a user with neither flag, a department with DefaultSimplex and a device with
        /// DefaultDuplex gives Simplex. No level set gives None, and property reads are not wrapped
        /// in try/catch.
        /// </summary>
        private static EbxDuplexMode CheckDuplexMode(IUser user, IDevice device)
        {
            if (user != null)
            {
                if (user.DefaultDuplex)
                {
                    return EbxDuplexMode.DuplexBook;
                }
                else if (user.DefaultSimplex)
                {
                    return EbxDuplexMode.Simplex;
                }

                IDepartment department = GetDepartmentForUser(user);
                if (department != null)
                {
                    if (department.DefaultDuplex)
                    {
                        return EbxDuplexMode.DuplexBook;
                    }
                    else if (department.DefaultSimplex)
                    {
                        return EbxDuplexMode.Simplex;
                    }

                }

            }

            if (device != null && device.DefaultDuplex)
            {
                return EbxDuplexMode.DuplexBook;
            }
            else if (device != null && device.DefaultSimplex)
            {
                return EbxDuplexMode.Simplex;
            }

            return EbxDuplexMode.None;
        }

        /// <summary>
        /// The force and default flags below go through CheckForAll, so a user or department flag
        /// takes effect only when a device is supplied.
        /// </summary>
        public static bool CheckForceDuplex(IJob job, IDevice device)
        {
            return CheckForAll(job, device, x => x.ForceDuplex);
        }
        public static bool CheckForceDuplex(IUser user, IDevice device)
        {
            return CheckForAll(user, device, x => x.ForceDuplex);
        }
        public static EbxDuplexMode CheckDefaultDuplexMode(IJob job, IDevice device)
        {
            return CheckDuplexMode(GetUserFromJob(job), device);
        }
        public static EbxDuplexMode CheckDefaultDuplexMode(IUser user, IDevice device)
        {
            return CheckDuplexMode(user, device);
        }
        public static bool CheckForceMono(IJob job, IDevice device)
        {
            return CheckForAll(job, device, x => x.ForceMono);
        }
        public static bool CheckForceMono(IUser user, IDevice device)
        {
            return CheckForAll(user, device, x => x.ForceMono);
        }
        public static bool CheckDefaultMono(IJob job, IDevice device)
        {
            return CheckForAll(job, device, x => x.DefaultMono);
        }
        public static bool CheckDefaultMono(IUser user, IDevice device)
        {
            return CheckForAll(user, device, x => x.DefaultMono);
        }
        public static bool CheckForceErasableBlue(IJob job, IDevice device)
        {
            return CheckForAll(job, device, x => x.ForceErasableBlue);
        }
        public static bool CheckForceErasableBlue(IUser user, IDevice device)
        {
            return CheckForAll(user, device, x => x.ForceErasableBlue);
        }  
        /// <summary>
        /// Low-paper handling ignores devices, and a job whose user cannot be resolved gives false.
        /// </summary>
        public static bool CheckDoNotPrintIfLowPaper(IJob job)
        {
            return CheckForUserAndDepartment(GetUserFromJob(job), x => x.DoNotPrintIfLowPaper);

        }
        public static bool CheckDoNotPrintIfLowPaper(IUser user)
        {
            return CheckForUserAndDepartment(user, x => x.DoNotPrintIfLowPaper);
        }
        /// <summary>
        /// The quick print and keep-job checks read user and department values through their Ewb
        /// member but read device properties directly, using the first-true cascade of
        /// CheckForUserAndDevice.
        /// </summary>
        public static bool CheckQuickPrint(IUser user, IDevice device)
        {
            return CheckForUserAndDevice(user, device, u => u.Ewb.QuickPrint, dep => dep.Ewb.QuickPrint, dev => dev.QuickPrint);
        }
        public static bool CheckQuickPrintNotify(IUser user, IDevice device)
        {
            return CheckForUserAndDevice(user, device, u => u.Ewb.QuickPrintNotify, dep => dep.Ewb.QuickPrintNotify, dev => dev.QuickPrintNotify);
        }

        public static bool CheckKeepJobAfterPrintingDefault(IUser user, IDevice device)
        {
            return CheckForUserAndDevice(user, device, u => u.Ewb.KeepJobsAfterPrintingDefault, dep => dep.Ewb.KeepJobsAfterPrintingDefault, dev => dev.KeepJobsAfterPrintingDefault);
        }

        public static bool CheckKeepJobsAfterPrintingUserEditable(IUser user, IDevice device)
        {
            return CheckForUserAndDevice(user, device, u => u.Ewb.KeepJobsAfterPrintingUserEditable, dep => dep.Ewb.KeepJobsAfterPrintingUserEditable, dev => dev.KeepJobsAfterPrintingUserEditable);
        }
        /// <summary>
        /// With a null user and a null device, every level is skipped and the result is false.
        /// </summary>
        public static bool CheckShowPrintAndKeepButton(IUser user, IDevice device)
        {
            return CheckForUserAndDevice(user, device, u => u.Ewb.ShowPrintAndKeepButton, dep => dep.Ewb.ShowPrintAndKeepButton, dev => dev.ShowPrintAndKeepButton);
        }
    }
}
