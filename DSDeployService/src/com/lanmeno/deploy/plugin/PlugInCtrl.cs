/*
 * Creates plugin objects by reflection from an assembly given by path, by path plus target
 * AppDomain, or as an already loaded Assembly. All three entry points run the same scan: walk
 * every type in the assembly and instantiate, through its parameterless constructor, each type
 * whose interface list matches T. When the file is missing, the assembly is null or nothing
 * matches, the result is default(T), which is null for an interface T. When several types match,
 * each is constructed in turn and only the last one is returned.
 */
using DSDeployShared.com.lanmeno.dsdeploy.util;
using System;
using System.IO;
using System.Reflection;

namespace DSDeployService.com.lanmeno.deploy.plugin
{
    public class PlugInCtrl
    {
        public PlugInCtrl()
        {
        }

        public T createPlugIn<T>(String file)
        {
            // Stays default(T) unless a matching type is found, so callers must expect null for
            // reference types.
            T plugInObj = default(T);
            if (File.Exists(file))
            {
                Assembly asm = Assembly.LoadFile(file);
                if (asm != null)
                {
                    // Every matching type is instantiated, but each overwrites the previous one,
                    // so the last match in GetTypes order is the one returned.
                    for (int k = 0; k < asm.GetTypes().Length; k++)
                    {
                        Type type = (Type)asm.GetTypes().GetValue(k);
                        if (isImplementationOf(type, typeof(T)))
                        {
                            plugInObj = (T)Activator.CreateInstance(type);
                        }
                    }
                }
            }
            return plugInObj;
        }

        public T createPlugIn<T>(AppDomain dom, String file)
        {
            T plugInObj = default(T);
            if (File.Exists(file))
            {
                // AssemblyName.GetAssemblyName only reads the identity from the file; the load
                // below binds by that name through the given domain rather than by the path
                // itself.
                Logger.getInstance().logMsg(file + ", AssemblyName(" + AssemblyName.GetAssemblyName(file) + ")");
                Assembly asm = dom.Load(AssemblyName.GetAssemblyName(file));
                if (asm != null)
                {
                    for (int k = 0; k < asm.GetTypes().Length; k++)
                    {
                        Type type = (Type)asm.GetTypes().GetValue(k);
                        if (isImplementationOf(type, typeof(T)))
                        {
                            plugInObj = (T)Activator.CreateInstance(type);
                        }
                    }
                }
            }
            return plugInObj;
        }


        public T createPlugIn<T>(Assembly asm)
        {
            T plugInObj = default(T);
            if (asm != null)
            {
                for (int k = 0; k < asm.GetTypes().Length; k++)
                {
                    Type type = (Type)asm.GetTypes().GetValue(k);
                    if (isImplementationOf(type, typeof(T)))
                    {
                        plugInObj = (T)Activator.CreateInstance(type);
                    }
                }
            }
            return plugInObj;
        }

        /// <summary>
        /// Checks every interface the type implements, including inherited ones, against the
        /// requested interface; a class that does not implement it yields false.
        /// </summary>
        private bool isImplementationOf(Type type, Type @interface)
        {
            Type[] types = type.GetInterfaces();
            for (int i = 0; i < types.Length; ++i)
            {
                if (this.isSubtypeOf(types[i], @interface))
                {
                    return true;
                }
            }
            return false;
        }

        private bool isSubtypeOf(Type a, Type b)
        {
            if (a == b)
            {
                return true;
            }
            // Lets a closed generic interface such as IList<int> match when the requested type is
            // its generic definition IList<>.
            if (a.IsGenericType && a.GetGenericTypeDefinition() == b)
            {
                return true;
            }
            return false;
        }
    }

}
