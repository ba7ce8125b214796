/*
 * Provides two MarshalByRefObject types meant to be created inside a separate AppDomain and called
 * through proxies. Both return null from InitializeLifetimeService, which gives the remoting lease
 * no expiry, so a proxy stays usable for as long as the domain lives. Loader holds one assembly
 * and invokes a public static method on it by type and method name. PlugInLoader loads extra
 * assemblies on request, then loads a plugin file, instantiates its DSPlugInInterface
 * implementation and runs it, returning the result across the domain boundary.
 */
using DSDeployShared.com.lanmeno.dsdeploy.deploy;
using System;
using System.IO;
using System.Reflection;

namespace DSDeployService.com.lanmeno.deploy.plugin
{

    public class Loader : MarshalByRefObject
    {
        /// <summary>
        /// Set only by LoadAssembly; ExecuteStaticMethod needs it set first.
        /// </summary>
        public Assembly _assembly;

        public override object InitializeLifetimeService()
        {
            return null;
        }

        public void LoadAssembly(string path)
        {
            DSDeployShared.com.lanmeno.dsdeploy.util.Logger.getInstance().logMsg(path);
            _assembly = Assembly.LoadFile(path);
        }

        public object ExecuteStaticMethod(string typeName, string methodName, params object[] parameters)
        {
            // GetType or GetMethod return null for an unknown name, which makes this line throw
            // NullReferenceException; Invoke with a null target calls the static method.
            return _assembly.GetType(typeName).GetMethod(methodName, BindingFlags.Static | BindingFlags.Public).Invoke(null, parameters);
        }
    }


    public class PlugInLoader : MarshalByRefObject
    {

        public override object InitializeLifetimeService()
        {
            return null;
        }

        public PlugInLoader()
        {
        }

        public void logCurrentAssembly()
        {
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                DSDeployShared.com.lanmeno.dsdeploy.util.Logger.getInstance().logMsg("Loaded:" + asm.Location);
            }
        }

        /// <summary>
        /// Loads the file into the domain this object lives in; the returned Assembly is discarded.
        /// </summary>
        public void loadReference(String file)
        {
            Assembly.LoadFile(file);
        }

        public DSPlugInResult runPlugIn(String filename, params Object[] args)
        {
            DSDeployShared.com.lanmeno.dsdeploy.util.Logger.getInstance().logMsg("[PluginLoader] (runPlugIn) filename:" + filename);

            // Null when the file is missing or has no implementing type, in which case the next
            // line throws NullReferenceException.
            DSPlugInInterface plugIn = createPlugIn<DSPlugInInterface>(filename);
            return plugIn.runPlugIn(args);
        }

        /// <summary>
        /// Same scan as PlugInCtrl.createPlugIn but executing in this object's domain: the last
        /// type implementing T is constructed and returned.
        /// </summary>
        public T createPlugIn<T>(String file)
        {
            T plugInObj = default(T);
            if (File.Exists(file))
            {
                Assembly asm = Assembly.LoadFile(file);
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

        /// <summary>
        /// Matches when any implemented interface, inherited ones included, equals the requested
        /// type or is a closed form of it.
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
            // Covers a requested generic definition, e.g. IList<> matching IList<int>.
            if (a.IsGenericType && a.GetGenericTypeDefinition() == b)
            {
                return true;
            }
            return false;
        }
    }
}
