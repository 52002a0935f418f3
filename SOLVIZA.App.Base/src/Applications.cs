/*
 * Finds application plug-ins among the DLLs in the apps folder, creates one instance per visible
 * assembly, and returns the enabled ones ordered by index. StartInitializer runs LoadApps on a
 * background thread, replaces the shared Apps list with the result, and then invokes
 * OnApplicationsLoadFinished if it is set. ApplicationsConfig supplies each file's visibility and
 * index, keyed by the file name without its extension, and GetTypeInheritFromInterface picks the
 * type to instantiate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SOLVIZA.Core.Settings;
using System.Reflection;

namespace SOLVIZA.App.Base
{
    public class Applications
    {
        public delegate void OnApplicationsLoadFinishedHandle(List<IApplication> apps);

        /// <summary>
        /// Runs on the background initializer thread, not on the thread that called
        /// StartInitializer; null means no one is notified.
        /// </summary>
        public static OnApplicationsLoadFinishedHandle OnApplicationsLoadFinished = null;

        /// <summary>
        /// Empty until the initializer finishes; Apps returns whichever list is current at the time
        /// of the call.
        /// </summary>
        private static List<IApplication> apps = new List<IApplication>();

        public static List<IApplication> Apps
        {
            get
            {
                return apps;
            }
        }

        public static void StartInitializer()
        {
            System.Threading.Thread t = new System.Threading.Thread(OnAppInitializeProc);
            t.IsBackground = true;
            t.Start();
        }

        private static void OnAppInitializeProc()
        {
            apps = LoadApps();

            if (null != OnApplicationsLoadFinished)
                OnApplicationsLoadFinished(apps);
        }

        public static List<IApplication> LoadApps()
        {
            FileInfo[] fs = null;
            string[] p;
            DirectoryInfo di = null;
            // If the folder can't be read, fs stays null and an empty list is returned.
            try
            {
                p = Directory.GetFiles(SOLVIZA.Core.FilePath.Apps, "*.dll");
                di = new DirectoryInfo(SOLVIZA.Core.FilePath.Apps);
                fs = di.GetFiles("*.dll");
            }
            catch
            {

            }

            List<IApplication> l = new List<IApplication>();

            if (null != fs)
            {
                int i = 0;

                Type interfaceType = typeof(IApplication);

                foreach (FileInfo fi in fs)
                {

                    string tempStr = fi.Name;
                    // Strips only the last extension, e.g. "Foo.Bar.dll" gives "Foo.Bar"; a name
                    // with no dot is used whole.
                    int length = tempStr.LastIndexOf('.');
                    string typeName = length != -1 ? tempStr.Substring(0, length) : tempStr;


                    // An exception while loading or creating one plug-in skips only that file.
                    try
                    {
                        bool visible = ApplicationsConfig.GetAppVisible(typeName);

                        IApplication app = null;

                        string appName = string.Empty;

                        if (visible)
                        {

                            int t1 = Environment.TickCount;
                            Assembly a = Assembly.LoadFrom(fi.FullName);
                            int t2 = Environment.TickCount;

                            System.Diagnostics.Debug.WriteLine(string.Format("{0}:{1}", fi.FullName, t2 - t1));

                            Type t = GetTypeInheritFromInterface(a, interfaceType);
                            if (null != t)
                                appName = t.FullName;

                            app = string.IsNullOrEmpty(appName) ? null : (IApplication)a.CreateInstance(appName);

                            // A null instance skips the file; an exception thrown during
                            // construction is caught below.
                            if (null == app)
                                continue;

                            app.Index = ApplicationsConfig.GetAPPIndex(typeName);

                            if (app.Enable)
                            {
                                l.Add(app);
                            }
                            i++;
                        }
                    }
                    catch
                    {
                    }
                }
            }

            // Sorts ascending by configured index; List.Sort is unstable, so equal indexes may
            // come out in any order.
            l.Sort((x, y) => x.Index.CompareTo(y.Index));

            return l;
        }

        /// <summary>
        /// Returns the first type, in GetTypes order, whose interfaces (inherited ones included)
        /// contain interfaceType, or null if no type qualifies.
        /// </summary>
        private static Type GetTypeInheritFromInterface(Assembly assembly, Type interfaceType)
        {
            Type[] types = assembly.GetTypes();

            foreach (Type type in types)
            {
                Type[] interfaces = type.GetInterfaces();

                if (null != interfaces && interfaces.Length > 0)
                {
                    foreach (Type t in interfaces)
                    {
                        if (t == interfaceType)
                            return type;
                    }
                }
            }

            return null;
        }

    }


}
