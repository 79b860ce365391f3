/*
 * Builds a catalogue of .NET assemblies from folders listed under a machine-wide registry key,
 * reading each DLL's name, version and runtime version without running it. The constructor gets
 * the folders from GetAssemblyPaths, then asks an LpDnpAssemblyLoader created in a separate,
 * permission-restricted AppDomain to reflection-load each DLL. If a file fails to load there, a
 * second, unrestricted domain is tried. The results are cached in a dictionary that RetrieveList
 * and GetKeys copy out afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security;
using System.Security.Permissions;
using System.Security.Policy;
using Microsoft.Win32;

namespace LpDotNetProxy
{
    public class LpDnpAssemblies : ILpDnpAssemblies
    {
        /// <summary>
        /// Keyed by the full file path returned by Directory.GetFiles, so a file reached through
        /// two registry entries is stored once, tagged with the first entry's key.
        /// </summary>
        private Dictionary<string, LpDnpAssemblySummary> mAssemblies;

        /// <summary>
        /// All scanning happens here, so the lists returned later reflect disk and registry state
        /// at construction time.
        /// </summary>
        public LpDnpAssemblies()
        {
            List<LpDnpAssemblyLocation> paths;
            this.GetAssemblyPaths(out paths);

            // Create a new domain, restricted on access to disk
            Evidence evidence = new Evidence(AppDomain.CurrentDomain.Evidence);
            AppDomainSetup setup = AppDomain.CurrentDomain.SetupInformation;
            // Starts from an empty grant and adds only read and path-discovery access to every
            // file plus execution rights, which is enough for the loader to read metadata.
            PermissionSet permissions = new PermissionSet(PermissionState.None);
            FileIOPermission fiop = new FileIOPermission(PermissionState.None);
            fiop.AllFiles = FileIOPermissionAccess.Read | FileIOPermissionAccess.PathDiscovery;
            permissions.AddPermission(fiop);
            permissions.AddPermission(new SecurityPermission(SecurityPermissionFlag.Execution));
            AppDomain domain = AppDomain.CreateDomain("GetList", evidence, setup, permissions);

            // Create the Loader class in the new domain: 
            LpDnpAssemblyLoader loader = (LpDnpAssemblyLoader)domain.CreateInstanceAndUnwrap(
                Assembly.GetExecutingAssembly().FullName,
                typeof(LpDnpAssemblyLoader).FullName);

            // Ask the loader class enumerate all assemblies in the target directory
            mAssemblies = new Dictionary<string, LpDnpAssemblySummary>();
            foreach (LpDnpAssemblyLocation path in paths)
            {
                try
                {
                    // A missing or unreadable folder throws here and is caught by the outer catch,
                    // which skips that whole folder.
                    foreach (string file in Directory.GetFiles(path.path, "*.dll"))
                    {
                        // Guards against adding a duplicate key, since Dictionary.Add throws on
                        // one.
                        if (!mAssemblies.ContainsKey(file))
                        {
                            try
                            {
                                LpDnpAssemblySummary summary;
                                // The call crosses into the restricted domain through the
                                // MarshalByRefObject proxy, so the assembly is loaded there rather
                                // than into the current domain.
                                loader.GetAssembliesCoreDetails(file, out summary);
                                summary.RegistryKey = path.key;
                                mAssemblies.Add(file, summary);
                            }
                            catch (BadImageFormatException)
                            {
                            }
                            catch (FileLoadException)
                            {
                                // .NET outside your domain, try again in another domain
                                AppDomain domain1 = AppDomain.CreateDomain("GetList1", evidence, setup);
                                // This domain is created without the explicit permission set, so
                                // it is given only the permissions implied by the copied evidence.
                                LpDnpAssemblyLoader loader1 = (LpDnpAssemblyLoader)domain1.CreateInstanceAndUnwrap(
                                    Assembly.GetExecutingAssembly().FullName,
                                    typeof(LpDnpAssemblyLoader).FullName);
                                try
                                {
                                    LpDnpAssemblySummary summary;
                                    loader1.GetAssembliesCoreDetails(file, out summary);
                                    summary.RegistryKey = path.key;
                                    mAssemblies.Add(file, summary);
                                }
                                catch (FileLoadException)
                                {
                                    // again .Net What we see, we don't get
                                }
                                finally
                                {
                                    // Unload the second domain, releasing files
                                    AppDomain.Unload(domain1);
                                }
                            }
                            catch (Exception)
                            {
                                // Any other failure skips this file alone, not the rest of the folder.
                            }
                        }
                    }
                }
                catch
                {
                    // Just go the next directory, we must be under-authorized
                }
            }

            // Finally, unload the first domain, releasing files
            AppDomain.Unload(domain);
        }

        /// <summary>
        /// Returns a fresh list that holds the summaries in the dictionary's enumeration order, so
        /// changes to the list do not alter the cache.
        /// </summary>
        public void RetrieveList(out List<LpDnpAssemblySummary> list)
        {
            list = new List<LpDnpAssemblySummary>(mAssemblies.Count);
            foreach (LpDnpAssemblySummary summary in mAssemblies.Values)
            {
                list.Add(summary);
            }
        }

        /// <summary>
        /// The keys are the DLL file paths, not assembly names.
        /// </summary>
        public void GetKeys(out List<String> list)
        {
            list = new List<string>(mAssemblies.Count);
            foreach (string key in mAssemblies.Keys)
            {
                list.Add(key);
            }
        }

        private void GetAssemblyPaths(out List<LpDnpAssemblyLocation> paths)
        {
            paths = new List<LpDnpAssemblyLocation>();
            // The named key is opened read-only, and a missing key leaves the list empty.
            RegistryKey folders = Registry.LocalMachine.OpenSubKey(LpDnpRegistry.cAssemblyRegistryLocation);
            if (folders != null)
            {
                foreach (string keyname in folders.GetSubKeyNames())
                {
                    RegistryKey subKey = folders.OpenSubKey(keyname);
                    if (subKey != null)
                    {
                        // The empty name reads the subkey's default value, which is taken as a
                        // folder path. For example, a subkey "Tools" whose default value is a
                        // folder path becomes one location with key "Tools".
                        string path = (string)subKey.GetValue("");
                        if (!string.IsNullOrEmpty(path))
                        {
                            LpDnpAssemblyLocation location;
                            location.key = keyname;
                            location.path = path;
                            paths.Add(location);
                        }
                        subKey.Close();
                    }
                }
                folders.Close();
            }
        }
    }

    /// <summary>
    /// Deriving from MarshalByRefObject makes CreateInstanceAndUnwrap return a proxy, so calls run
    /// inside the domain that created the instance.
    /// </summary>
    public class LpDnpAssemblyLoader : MarshalByRefObject
    {
        internal void GetAssembliesCoreDetails(string assemblyFile, out LpDnpAssemblySummary details)
        {
            // A reflection-only load reads the metadata without running any code from the
            // assembly. A non-.NET DLL throws BadImageFormatException, which the caller skips.
            Assembly assembly = Assembly.ReflectionOnlyLoadFrom(assemblyFile);
            details = new LpDnpAssemblySummary();
            details.Name = assembly.GetName().Name;
            details.Version = assembly.GetName().Version.ToString();
            details.RuntimeVersion = assembly.ImageRuntimeVersion;
            // Location is the path the assembly was loaded from, so it normally matches the
            // dictionary key.
            details.Path = assembly.Location;
        }
    }
}
