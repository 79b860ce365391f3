using System;
using System.Collections.Generic;
using System.Reflection;
using System.Security;
using System.Security.Policy;
using System.Security.Permissions;

namespace LpDotNetProxy
{
    /// <summary>
    /// Keeps one reference-counted AppDomain per name, shared by every caller asking for that name.
    /// </summary>
    public class LpDnpUtility
    {
        static Dictionary<string, LpDnpAppDomainTracker> mAppDomains;

        /// <summary>
        /// Retrieve a domain for the specified domainName. If it does not exist, one will be created for you.
        /// </summary>
        /// <param name="domainName"></param>
        /// <param name="hashCharacter"></param>
        /// <returns></returns>
        public static AppDomain GetDomain(string domainName, char hashCharacter)
        {
            // The dictionary is created lazily and has no locking, so concurrent first calls can
            // race.
            if( mAppDomains == null )
            {
                mAppDomains = new Dictionary<string,LpDnpAppDomainTracker>();

                // Force variable to be set.
                new LpDnpUtilityXRunParameters(hashCharacter);
            }

            AppDomain domain;

            LpDnpAppDomainTracker tracker;

            // The tracker is a struct, so it must be written back into the dictionary after the
            // count changes.
            if (mAppDomains.ContainsKey(domainName))
            {
                tracker = mAppDomains[domainName];
                tracker.mReferenceCounter++;
                mAppDomains[domainName] = tracker;

                domain = tracker.mAppDomain;

                return domain;
            }

            // Create the domain info we need.
            Evidence evidence = new Evidence(AppDomain.CurrentDomain.Evidence);
            // The new domain loads from the directory of this assembly, not from the host
            // application's base.
            AppDomainSetup domainSetup = AppDomain.CurrentDomain.SetupInformation;
            domainSetup.PrivateBinPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            domainSetup.ApplicationBase = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            PermissionSet permissionSet = new PermissionSet(PermissionState.Unrestricted);

            // Create the domain.
            domain = AppDomain.CreateDomain(domainName, evidence, domainSetup, permissionSet);
            tracker.mAppDomain = domain;
            tracker.mReferenceCounter = 1;
            mAppDomains[domainName] = tracker;

            // Force creation of LpDnpUtilityXRunParameters 
            domain.CreateInstanceAndUnwrap(Assembly.GetExecutingAssembly().FullName, typeof(LpDnpUtilityXRunParameters).FullName, false, BindingFlags.Default, null, new object[] { hashCharacter }, null, null);

            return domain;
        }

        /// <summary>
        /// Unloads the domain only when the last reference is released; unknown names and calls
        /// before any GetDomain do nothing.
        /// </summary>
        public static void ReleaseDomain(string domainName)
        {
            if (mAppDomains == null)
            {
                return;
            }

            LpDnpAppDomainTracker tracker;

            if (mAppDomains.ContainsKey(domainName))
            {
                tracker = mAppDomains[domainName];
                tracker.mReferenceCounter--;

                // The tracker is removed once the count reaches zero, so a later GetDomain with
                // that name builds a fresh domain.
                if (tracker.mReferenceCounter <= 0)
                {
                    AppDomain.Unload(tracker.mAppDomain);
                    mAppDomains.Remove(domainName);
                }
                else
                {
                    mAppDomains[domainName] = tracker;
                }
            }
        }

        /// <summary>
        /// Any load failure or missing type ends in the catch and returns false rather than
        /// throwing.
        /// </summary>
        public static bool IsAssignable(string fromName, string fromAssembly, string toName, string toAssembly)
        {
            bool assignable = false;

            try
            {
                Assembly applicationClassesAssembly = Assembly.LoadFrom(toAssembly);
                Assembly fromClassesAssembly = Assembly.LoadFrom(fromAssembly);
                Type toType = applicationClassesAssembly.GetType(toName);
                Type fromType = fromClassesAssembly.GetType(fromName);

                assignable = toType.IsAssignableFrom(fromType);
            }
            catch
            {
            }

            return assignable;
        }

        /// <summary>
        /// This version handles parameterized types for assignment checks. In short it will return true if the
        /// parameters match.
        /// </summary>
        /// <param name="fromName"></param>
        /// <param name="fromAssembly"></param>
        /// <param name="lpParameterizedName"></param>
        /// <param name="lpParameterizedAssembly"></param>
        /// <param name="parameterTypes"></param>
        /// <returns></returns>
        public static bool IsAssignable(string fromName, string fromAssembly, string lpParameterizedName, string lpParameterizedAssembly, Type[] parameterTypes)
        {
            bool assignable = false;

            try
            {
                Assembly applicationClassesAssembly = Assembly.LoadFrom(lpParameterizedAssembly);
                Assembly fromClassesAssembly = Assembly.LoadFrom(fromAssembly);
                Type parameterizedType = applicationClassesAssembly.GetType(lpParameterizedName);
                Type fromType = fromClassesAssembly.GetType(fromName);

                // Compares only the simple name of the generic definition, so "List`1" in
                // different namespaces still matches.
                if (parameterizedType.Name == fromType.Name &&
                    parameterTypes.Length == fromType.GetGenericArguments().Length)
                {
                    UInt16 counter = 0;

                    // Generic arguments must equal the given types exactly and in order; with zero
                    // arguments the result stays false.
                    foreach (Type type in fromType.GetGenericArguments())
                    {
                        // Set to true and if we encounter a problem we set it to false.
                        assignable = true;

                        if (type != parameterTypes[counter])
                        {
                            assignable = false;
                            break;
                        }

                        counter++;
                    }
                }
            }
            catch
            {
            }

            return assignable;
        }

        /// <summary>
        /// Check whether name matches. This fuction handles Controls and Components, in that it will
        /// actually check if 'fromName' matches the last part of 'toName' (as defined by seperating 'to' into two parts).
        /// and will return true if 'fromName matches the second half of toName'. This allows users to derive from BCL Types
        /// and still be considered as a valid Visual DALTAVO component.
        /// </summary>
        /// <param name="fromName"></param>
        /// <param name="fromAssembly"></param>
        /// <param name="toName"></param>
        /// <param name="toAssembly"></param>
        /// <returns></returns>
        public static bool IsGenericallySimilar(string fromName, string fromAssembly, string toName, string toAssembly)
        {
            bool similar = false;

            try
            {
                Assembly applicationClassesAssembly = Assembly.LoadFrom(toAssembly);
                Assembly fromClassesAssembly = Assembly.LoadFrom(fromAssembly);
                Type toType = applicationClassesAssembly.GetType(toName);
                Type fromType = fromClassesAssembly.GetType(fromName);

                // Only the simple type names are compared; namespaces and base types play no part.
                if (toType.Name == fromType.Name)
                {
                    similar = true;
                }
            }
            catch
            {
            }

            return similar;
        }

    }
}
