/*
 * Holds permission states from five sources (user, department, security group, Entra ID security
 * group and default), each without and with device, in one flat ten-slot array. Callers set a slot
 * by content type with a nullable bool: true means permitted, false prohibited, null inherited.
 * Combined and CombinedWithDevice resolve the state by checking user, department, security group
 * and default in that order. They return the first state that is not inherited and fall back to
 * Permitted. Both group slots ignore writes once prohibited, so a prohibition from any group
 * outranks later group values.
 */
using quaravan.ToolBox.Misc;

namespace quaravan.DataBase.Mongo.DB.Permission
{
    class PermissionArray
    {
        /// <summary>
        /// Slot positions within one half of the array: user 0, department 1, security group 2,
        /// default 3, Entra ID group 4. The with-device half adds UNITS to each.
        /// </summary>
        static readonly int USER_INDEX = 0;
        static readonly int DEPARTMENT_INDEX = 1;
        static readonly int SECURITY_GROUP_INDEX = 2;
        //Security Group Entra Id
        static readonly int SECURITY_GROUP_ENTRA_ID_INDEX = 4;
        //Default
        static readonly int DEFAULT_INDEX = 3;

        static readonly int UNITS = 5; // USER / Dep / SECURITY GROUP/ Default / SECURITY GROUP Entra Id
        PermissionState[] permissions;

        public PermissionArray()
        {
            // Slots 0–4 hold the values without device and slots 5–9 the values with device. All
            // start as Inherited, so an untouched array combines to Permitted.
            int _UNITS = 2 * UNITS; // Device / No device
            permissions = new PermissionState[_UNITS];
            for (int i = 0; i < _UNITS; ++i)
            {
                permissions[i] = PermissionState.Inherited;
            }
        }

        #region Getters
        PermissionState GetUser(bool withDevice = false)
        {
            return GetValue(USER_INDEX, withDevice);
        }
        PermissionState GetDepartment(bool withDevice = false)
        {
            return GetValue(DEPARTMENT_INDEX, withDevice);
        }
        PermissionState GetSecurityGroup(bool withDevice = false)
        {
            return GetValue(SECURITY_GROUP_INDEX, withDevice);
        }
        PermissionState GetSecurityGroupEntraId(bool withDevice = false)
        {
            return GetValue(SECURITY_GROUP_ENTRA_ID_INDEX, withDevice);
        }
        PermissionState GetDefault(bool withDevice = false)
        {
            return GetValue(DEFAULT_INDEX, withDevice);
        }
        PermissionState GetValue(int offset, bool withDevice)
        {
            // Example: department with device is 5 + 1, which is slot 6; without device it is slot
            // 1.
            int realOffset = (withDevice ? UNITS : 0);
            return permissions[realOffset + offset];
        }

        /// <summary>
        /// A content type not listed in the switch changes nothing.
        /// </summary>
        public void SetByContentType(PermContentType type, bool? value, bool withDevice)
        {
            switch (type)
            {
                case PermContentType.Default: SetDefault(value, withDevice); break;
                case PermContentType.User: SetUser(value, withDevice); break;
                case PermContentType.Department: SetDepartment(value, withDevice); break;
                case PermContentType.Group: SetSecurityGroup(value, withDevice); break;
                case PermContentType.Group_Entra_Id: SetSecurityGroupEntraId(value, withDevice); break;
            }
        }
        #endregion
        void SetUser(bool? value, bool withDevice)
        {
            SetValue(value, USER_INDEX, withDevice);
        }
        void SetDepartment(bool? value, bool withDevice)
        {
            SetValue(value, DEPARTMENT_INDEX, withDevice);
        }
        void SetSecurityGroup(bool? value, bool withDevice)
        {
            PermissionState currentValue = GetSecurityGroup(withDevice);
            // A Prohibited group slot is never overwritten, not even by null, so any false among
            // group updates wins whatever its order. Example: false then true leaves Prohibited,
            // and true then false also ends Prohibited.
            if (currentValue == PermissionState.Inherited || currentValue == PermissionState.Permitted)
            {
                SetValue(value, SECURITY_GROUP_INDEX, withDevice);
            }
        }
        void SetSecurityGroupEntraId(bool? value, bool withDevice)
        {
            PermissionState currentValue = GetSecurityGroupEntraId(withDevice);
            // Same rule as the security group slot: once Prohibited, later writes to this slot are
            // dropped.
            if (currentValue == PermissionState.Inherited || currentValue == PermissionState.Permitted)
            {
                SetValue(value, SECURITY_GROUP_ENTRA_ID_INDEX, withDevice);
            }
        }
        void SetDefault(bool? value, bool withDevice)
        {
            SetValue(value, DEFAULT_INDEX, withDevice);
        }
        void SetValue(bool? value, int offset, bool withDevice)
        {
            int realOffset = (withDevice ? UNITS : 0);
            // null becomes Inherited, true becomes Permitted and false becomes Prohibited.
            PermissionState realValue = value.HasValue ? (value.Value ? PermissionState.Permitted : PermissionState.Prohibited) : PermissionState.Inherited;
            permissions[realOffset + offset] = realValue;
        }

        public PermissionState Combined { get { return Combine(false); } }
        public PermissionState CombinedWithDevice { get { return Combine(true); } }
        /// <summary>
        /// The first source that is not Inherited decides the result, even over a more permissive
        /// later one. Example: user Inherited and department Prohibited give Prohibited, even if
        /// default is Permitted. When all four sources are Inherited, the result is Permitted.
        /// </summary>
        PermissionState Combine(bool withDevice)
        {
            PermissionState result = PermissionState.Inherited;
            result = GetUser(withDevice);
            if (result != PermissionState.Inherited)
            {
                return result;
            }
            result = GetDepartment(withDevice);
            if (result != PermissionState.Inherited)
            {
                return result;
            }
            result = GetSecurityGroup(withDevice);
            if (result != PermissionState.Inherited)
            {
                return result;
            }
            result = GetDefault(withDevice);
            if (result != PermissionState.Inherited)
            {
                return result;
            }
            return PermissionState.Permitted;
        }
    }
}
