using System;

namespace Meltazo
{
    public struct stProfileInfo
    {
        // Index into the profile enumeration queue
        public uint ProfileIndex;
        public uint ProfileMainID;      //Main ID
        public uint ProfileSubID;       //Sub ID
        public bool IsDefault;          //Indicates if this is a default profile
        public bool IsCustomizable;     //Indicates if this profile can be customized via the App (some profiles are locked)
        public bool IsAutoSave;     //Postpone the save to when device is unplugged if AutoSave is enabled
    }
}
