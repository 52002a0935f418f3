/*
 * Loads view plug-ins by reflection and hands them to the application. The static constructor
 * fills a fixed list of DataManagerInfo entries. StartInitializer runs LoadDataManagers on a
 * background thread, which loads each existing assembly, creates the first type implementing
 * IDataView, keeps visible instances and sorts them by DMIndex. The result is stored in Views and
 * then passed to OnDataManagerLoadFinished, so Views stays null until a load has finished.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using XmasCE.OS;

namespace SOLVIZA.Core.DataManager
{
    public class DataManagers
    {
        public delegate void OnDataManagerLoadFinishedHandler(List<IDataView> dataManagers);
        /// <summary>
        /// Assign this before calling StartInitializer; a handler assigned after a load completes
        /// does not receive that load's result.
        /// </summary>
        public static OnDataManagerLoadFinishedHandler OnDataManagerLoadFinished = null;

        private static List<DataManagerInfo> infos = null;
        private static List<IDataView> views = null;

        public static List<IDataView> Views
        {
            get { return views; }
        }

        /// <summary>
        /// Each entry is a DLL path under the startup folder, an enable flag and the index later
        /// copied into DMIndex; one enabled entry with index 0 is registered.
        /// </summary>
        static DataManagers()
        {
            infos = new List<DataManagerInfo>();
            infos.Add(new DataManagerInfo(Path.Combine(Utility.StartupPath, "SOLVIZA.UI.Snapshot.dll"), true, 0));
        }

        public static void StartInitializer()
        {
            // IsBackground lets the process exit while loading is still running; each call starts
            // another load that replaces Views when it ends.
            Thread thread = new Thread(OnAppInitializeProc);
            thread.IsBackground = true;
            thread.Start();
        }

        private static void OnAppInitializeProc()
        {
            views = LoadDataManagers();
            // The handler runs on the loader thread, so handlers that touch UI controls must
            // marshal to their own thread.
            if (OnDataManagerLoadFinished != null)
                OnDataManagerLoadFinished(views);
        }

        /// <summary>
        /// 反射加载插件
        /// </summary>
        public static List<IDataView> LoadDataManagers()
        {
            // Entries whose DLL does not exist on disk are dropped before any assembly is loaded.
            List<DataManagerInfo> onlineFiles = new List<DataManagerInfo>();
            for (int i = 0; i < infos.Count; i++)
            {
                if (File.Exists(infos[i].DllPath))
                    onlineFiles.Add(infos[i]);
            }

            List<IDataView> dataManagers = new List<IDataView>();
            if (onlineFiles != null && onlineFiles.Count > 0)
            {
                Type interfaceType = typeof(IDataView);
                for (int i = 0; i < onlineFiles.Count; i++)
                {
                    // An exception from loading the assembly, reading its types or creating the
                    // instance skips this entry and the loop continues with the next.
                    try
                    {
                        bool enable = infos[i].Enable;
                        IDataView menuView = null;
                        string implementClassFullName = string.Empty;
                        if (enable)
                        {
                            Assembly assembly = Assembly.LoadFrom(onlineFiles[i].DllPath);
                            Type type = GetTypeInheritFromInterface(assembly, interfaceType);
                            if (type != null)
                                implementClassFullName = type.FullName;

                            // CreateInstance uses the public parameterless constructor; with no
                            // implementing type the entry yields null and is skipped.
                            menuView = !string.IsNullOrEmpty(implementClassFullName) ? (IDataView)assembly.CreateInstance(implementClassFullName) : null;
                            if (menuView != null)
                            {
                                menuView.DMIndex = infos[i].Index;
                                if (menuView.DMVisible)
                                    dataManagers.Add(menuView);
                            }
                        }
                    }
                    catch
                    { }
                }
            }

            // Ascending by DMIndex; List.Sort is not stable, so entries with equal indices may
            // come out in any order.
            dataManagers.Sort((x, y) => { return x.DMIndex.CompareTo(y.DMIndex); });

            return dataManagers;
        }

        /// <summary>
        /// Returns the first type in GetTypes order whose interfaces, including inherited ones,
        /// contain interfaceType, or null if none does; a ReflectionTypeLoadException from GetTypes
        /// reaches the caller's catch.
        /// </summary>
        private static Type GetTypeInheritFromInterface(Assembly assembly, Type interfaceType)
        {
            Type[] types = assembly.GetTypes();
            foreach (Type type in types)
            {
                Type[] interfaceTypes = type.GetInterfaces();
                if (interfaceTypes != null && interfaceTypes.Length > 0)
                {
                    foreach (Type inType in interfaceTypes)
                    {
                        if (inType == interfaceType)
                            return type;
                    }
                }
            }
            return null;
        }
    }

    /// <summary>
    /// One plug-in candidate: the assembly path, whether to load it, and the Index used for
    /// ordering.
    /// </summary>
    public class DataManagerInfo
    {
        #region

        private string _dllPath;
        public string DllPath
        {
            get { return _dllPath; }
            set { _dllPath = value; }
        }

        private int _index = 0;

        public int Index
        {
            get { return _index; }
            set { _index = value; }
        }

        private bool _enable;

        public bool Enable
        {
            get { return _enable; }
            set { _enable = value; }
        }
        #endregion

        public DataManagerInfo(string dllPath, bool enable, int index)
        {
            this.DllPath = dllPath;
            this.Enable = enable;
            this.Index = index;
        }
    }
}
