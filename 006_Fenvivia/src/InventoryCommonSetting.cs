using System;
using Microsoft.Win32;

namespace Fenvivia
{
    /// <summary>
    /// 庫存一般設定: the update method and the exit type of inventory orders, kept as values of
    /// the "InventoryCommonSetting" subkey under the common registry key.
    /// </summary>
    public class InventoryCommonSetting : IMods
    {
        private InventoryUpdateFlags UpdateFlags_ = InventoryUpdateFlags.Auto;
        public InventoryUpdateFlags UpdateFlags
        {
            get { return UpdateFlags_; }
            set { UpdateFlags_ = value; }
        }

        private OrderEType InventoryExitType_ = OrderEType.Auto;
        public OrderEType InventoryExitType
        {
            get { return InventoryExitType_; }
            set { InventoryExitType_ = value; }
        }

        public void Load(string regKey)
        {
            Tools.LoadRegistry(regKey + "\\InventoryCommonSetting", this);
        }

        public string Save(string regKey)
        {
            return Tools.SaveRegistry(regKey, "InventoryCommonSetting", this);
        }

        void IMods.Clear()
        {
        }

        void IMods.Add(string modName, string modPersistentString)
        {
        }

        bool IMods.GetPersistentString(int idx, ref string modName, ref string modPersistentString)
        {
            // Only the two parameters below are stored; there are no named entries.
            return false;
        }

        void IMods.LoadModsParams(RegistryKey rk)
        {
            int i = 0;
            if (Tools.GetRegistryKeyValue(rk, "UpdateFlags", ref i)) UpdateFlags_ = (InventoryUpdateFlags)i;
            if (Tools.GetRegistryKeyValue(rk, "InventoryExitType", ref i)) InventoryExitType_ = (OrderEType)i;
        }

        void IMods.SaveModsParams(RegistryKey rk)
        {
            Tools.SetRegistryKeyValue(rk, "UpdateFlags", (int)UpdateFlags_);
            Tools.SetRegistryKeyValue(rk, "InventoryExitType", (int)InventoryExitType_);
        }
    }
}
