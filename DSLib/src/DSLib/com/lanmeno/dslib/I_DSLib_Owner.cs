/*
 * Host services the library relies on: config and resource path resolution, debug and exception
 * logging, and localized strings, images and the product name.
 */
using System;
using System.Drawing;

namespace DSLib.com.lanmeno.dslib
{
    public interface I_DSLib_Owner
    {
        String getProgramConfigPath(String filename);
        String getUserConfigPath(String filename);
        String getResourcePath(String filename);
        void debug(String str);
        void writeException(Exception ex);
        void logException(Exception ex);
        void logMsg(String msg);
        String getResString(String name);
        Image getResImage(String name);
        String getProductName();
        
    }
}
