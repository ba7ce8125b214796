/*
 * Supplies the list of InfoData rows that the system info form shows.
 */
using DSLib.com.lanmeno.dslib.form.sysinfo.data;
using System.Collections.Generic;

namespace DSLib.com.lanmeno.dslib.form.sysinfo
{
    public interface ISystemInfoForm_Owner {
        List<InfoData> loadSysInfo();
    }
}
