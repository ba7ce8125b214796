/*
 * Fetches the vault list from the broker and asks DSCoreAPI whether a path lies in a vault.
 */
using System.Windows.Forms;
using LorviTo.ContextMenu;
using LorviTo.IconHandler;
using MINOZA.Core;
using System;
using LorviTo.Tools;
namespace LorviTo.FileOP
{
    class Vault
    {
        static public String[] m_VaultList;

        public static String[] VaultList
        {
            // Each read calls the broker again and overwrites m_VaultList; the result may be null,
            // which is logged along with an empty list.
            get
            {
                m_VaultList = D_InterfaceBroker.DSGetVaulList();
                if (m_VaultList == null || m_VaultList.Length == 0)
                {
                    DebugMgr.Info("[LorviTo.FileOP.Vault] no vault ");
                }
                return m_VaultList;
            }
        }

        public static bool IsVaultPath(string path)
        {
            // Starts false, so the result stays false unless the call sets it.
            bool is_vault = false;
            DSCoreAPI.IsVaultPath(path, ref is_vault);
            return is_vault;
        }
    }
}
