/*
 * Bridges a .NET event to a callback object on the unmanaged side by keeping the event's arguments
 * and result on an instance that can be reached from another AppDomain. Create builds the instance
 * inside a chosen domain. Then a trigger method whose shape matches the event copies each argument
 * into mParameterValues and calls EventTriggered on the callback. Afterwards it copies ref slots
 * back into the caller's arguments, and the returning forms hand back mReturnValue. While the
 * callback runs, the slot and return-value accessors let the other side read arguments, wrap
 * references, map types and set results. A two-minute lease with a registered sponsor keeps the
 * instance alive until DestroyInstance removes that sponsor.
 */
using System;
using System.Reflection;
using System.Runtime.Remoting.Lifetime;

namespace LpDotNetProxy
{
    #region LpDnpEventInstance

    /// <summary>
    /// Because the class derives from MarshalByRefObject, callers in another AppDomain hold a
    /// proxy, and every member call runs on this one instance. Slot writes made through the proxy
    /// are therefore the same writes the trigger methods read back.
    /// </summary>
    public class LpDnpEventInstance : MarshalByRefObject
    {
        #region Creation / Destruction

        /// <summary>
        /// Instantiates the class inside assemblyDomain rather than the caller's domain and passes
        /// the four arguments to the public constructor below. The assembly and type names come
        /// from the running code, so the target domain must be able to load this same assembly.
        /// When assemblyDomain differs from the current domain, the result is a proxy, and the
        /// arguments themselves must be able to cross that boundary.
        /// </summary>
        public static LpDnpEventInstance Create(
            AppDomain assemblyDomain,
            string name,
            short parameterCount,
            bool hasReturnValue,
            LpDnpInstanceCallBack hookToUnmanagedWorld)
        {
            // The arguments are, in order: assembly name, type name, ignoreCase false, binding
            // flags, no binder, the constructor arguments, no culture, no activation attributes
            // and no evidence. The object array must list name, count, flag and callback in the
            // constructor's order and with its parameter types, or no constructor is found.
            return (LpDnpEventInstance)assemblyDomain.CreateInstanceAndUnwrap(
                Assembly.GetExecutingAssembly().FullName,
                typeof(LpDnpEventInstance).FullName, false, BindingFlags.Default, null,
                new Object[]
                {
                    name, parameterCount, hasReturnValue, hookToUnmanagedWorld
                },
                null, null,
                null);

        }

        /// <summary>
        /// Reached through reflection by Create inside the target domain, though it is public as
        /// well. It only records its inputs and sizes the slot array; the callback is not invoked
        /// here.
        /// </summary>
        public LpDnpEventInstance(
            string name,
            short parameterCount,
            bool hasReturnValue,
            LpDnpInstanceCallBack hookToUnmanagedWorld)
        {
            mName = name;
            mParameterCount = parameterCount;
            // Slots exist only for a positive count. A count of 3 gives slots 0 to 2, while 0 or a
            // negative value leaves mParameterValues null. In that case any slot accessor, and any
            // trigger method that takes arguments, throws NullReferenceException.
            if (parameterCount > 0)
            {
                mParameterValues = new object[parameterCount];
            }
            else
            {
                mParameterValues = null;
            }
            mHasReturnValue = hasReturnValue;
            // The stored hook is the one channel to the other side: every trigger method calls its
            // EventTriggered, and DestroyInstance calls its DestroyInstance.
            mHookToUnmanagedWorld = hookToUnmanagedWorld;
        }

        #region Lifetime Admin

        /// <summary>
        /// Remoting calls this when it first needs a lease for the instance. A lease's times can
        /// only be changed while it is still in its initial state, which is why they are set here
        /// before the lease is returned.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            ILease lease = (ILease)base.InitializeLifetimeService();
            // An idle instance expires two minutes after activation unless calls or a sponsor
            // extend it. Each remote call renews the lease so that at least two minutes remain: a
            // call 90 seconds after activation pushes expiry to 3:30. At expiry, remoting waits up
            // to two minutes for the sponsor's answer before giving up on it.
            lease.InitialLeaseTime = TimeSpan.FromMinutes(2);
            lease.RenewOnCallTime = TimeSpan.FromMinutes(2);
            lease.SponsorshipTimeout = TimeSpan.FromMinutes(2);

            // The sponsor is kept in a field so that DestroyInstance can unregister this very
            // object from the lease.
            mLeaseSponsor = new LpDnpLeaseSponsor();
            lease.Register(mLeaseSponsor);
            return lease;
        }

        /// <summary>
        /// Tears down in two steps. First the callback is told to release its side, then the
        /// sponsor is removed from the lease. After that, no renewals come from the sponsor, and
        /// the lease runs out after its remaining time unless remote calls keep renewing it.
        /// </summary>
        public void DestroyInstance()
        {
            mHookToUnmanagedWorld.DestroyInstance();
            // GetLifetimeService returns the lease belonging to this instance, the one
            // InitializeLifetimeService configured, so the sponsor registered there is the one
            // removed here.
            ILease lease = (ILease)System.Runtime.Remoting.RemotingServices.GetLifetimeService(this);
            lease.Unregister(mLeaseSponsor);
        }

        #endregion

        #endregion


        #region Properties

        public string Name
        { get { return mName; } }

        /// <summary>
        /// Returns the count exactly as passed in, even when it was zero or negative and no slot
        /// array was made.
        /// </summary>
        public short ParameterCount
        { get { return mParameterCount; } }

        /// <summary>
        /// Exposes the slot array field, which is null when the count was not positive. Each
        /// trigger method overwrites its entries on every call, so what is read here reflects the
        /// most recent trigger.
        /// </summary>
        public object[] Parameters
        { get { return mParameterValues; } }

        /// <summary>
        /// The host sets this while handling the event. The value is handed back to the code that
        /// raised the event and kept for later reads through the getters below.
        /// </summary>
        public object ReturnValue
        { get { return mReturnValue; } set { mReturnValue = value; } }

        /// <summary>
        /// Only recorded and reported. No code in this class reads mHasReturnValue to decide
        /// anything, so the returning trigger methods hand back the stored ReturnValue whether this
        /// is true or false.
        /// </summary>
        public bool HasReturnValue
        { get { return mHasReturnValue; } set { mHasReturnValue = value; } }

        #endregion

        #region Value Access

        /// <summary>
        /// Writes one slot; ix must lie in 0 to ParameterCount - 1, so with a count of 2, ix 2
        /// throws IndexOutOfRangeException. Writing a slot during the callback matters for ref
        /// parameters, because the ref trigger methods copy the slot back to the caller's argument
        /// after EventTriggered returns.
        /// </summary>
        public void SetParameterValue(short ix, object value)
        {
            mParameterValues[ix] = value;
        }

        #region Reference

        /// <summary>
        /// Stores the object the wrapper holds, not the wrapper itself. The slot then contains a
        /// value of the event's own parameter type that a ref trigger method can cast back. A null
        /// dnpInstance throws before the slot changes.
        /// </summary>
        public void SetParameterReferenceValue(short ix, LpDnpClassInstance dnpInstance)
        {
            mParameterValues[ix] = dnpInstance.DotNetRawValue;
        }

        #endregion

        /// <summary>
        /// Returns the raw slot content with no wrapping and no type mapping.
        /// GetParameterReferenceValue and GetParameterVariantValue are the converting forms.
        /// </summary>
        public object GetParameterValue(short ix)
        {
            return mParameterValues[ix];
        }

        #region Value Access

        #region Reference

        /// <summary>
        /// Wraps the slot's object for the other side: an array of any element type goes into an
        /// LpDnpArrayInstance, anything else into an LpDnpClassInstance. A new wrapper is made on
        /// each call. The slot must not be null, because GetType is called on it.
        /// </summary>
        public object GetParameterReferenceValue(short ix)
        {
            object item = mParameterValues[ix];

            // Only the array test decides the wrapper. A slot holding an int[] yields an
            // LpDnpArrayInstance, while a slot holding a string or a boxed int yields an
            // LpDnpClassInstance.
            if (item.GetType().IsArray == true)
            {
                LpDnpArrayInstance array = new LpDnpArrayInstance();
                array.AssignDotNetInstance(item);
                return (array);
            }
            else
            {
                LpDnpClassInstance instance = new LpDnpClassInstance();
                instance.AssignDotNetInstance(item);
                return (instance);
            }
        }

        #endregion
        #region Enumeration

        /// <summary>
        /// Lets the host read a slot without knowing its type in advance. exchangeType says how to
        /// interpret the result. For references the value is null and only the qualified class name
        /// is filled in, so the host must fetch the object itself through
        /// GetParameterReferenceValue. Enumerations come back as int. A null slot comes back as
        /// null with EtNull. Every other type is returned unchanged, and the class name is then an
        /// empty string.
        /// </summary>
        public object GetParameterVariantValue(short ix, out LpDnpMap.ExchangeType exchangeType, out string qualifiedReferenceClassName)
        {
            // Null is checked first because GetType cannot be called on it. Otherwise the run-time
            // type of the stored value, not the declared parameter type, drives the mapping. A
            // parameter declared object that currently holds a string is therefore mapped from
            // string.
            exchangeType = (mParameterValues[ix] == null) ? LpDnpMap.ExchangeType.EtNull : LpDnpMap.MapTypeToLpType(mParameterValues[ix].GetType());
            // The empty name is the result for every branch except references.
            qualifiedReferenceClassName = "";

            if (exchangeType == LpDnpMap.ExchangeType.EtReference)
            {
                Type type = mParameterValues[ix].GetType();
                // Joins namespace, a dot and the generated class name. For a type in the global
                // namespace, Namespace is null and the concatenation treats it as empty, so the
                // result starts with a bare dot.
                qualifiedReferenceClassName = type.Namespace + "." + LpDnpAssembly.GenerateRdmlClassName(type);
                return (null);
            }
            else if (exchangeType == LpDnpMap.ExchangeType.EtEnumeration 
                || exchangeType == LpDnpMap.ExchangeType.EtEnumerationSet
                || exchangeType == LpDnpMap.ExchangeType.EtEnumerationBoolean
                )
            {
                // Convert.ChangeType goes through IConvertible and turns an enum value into its
                // underlying number as an int. A value that does not fit, such as a long-based
                // enum member above int.MaxValue, throws OverflowException.
                return( Convert.ChangeType(mParameterValues[ix], typeof(int)) );
            }
            else
            {
                // Strings, numbers and other non-reference, non-enumeration values pass through as
                // the same object the slot holds.
                return (mParameterValues[ix]);
            }
        }

        #endregion

        #endregion

        #endregion


        #region Return-Value Access
        #region Reference

        /// <summary>
        /// Wraps ReturnValue the way GetParameterReferenceValue wraps a slot: the array wrapper for
        /// arrays, the class wrapper otherwise. ReturnValue must already be set to a non-null
        /// value, or GetType throws NullReferenceException.
        /// </summary>
        public object GetReferenceReturnValue()
        {
            object item = mReturnValue;

            if (item.GetType().IsArray == true)
            {
                LpDnpArrayInstance array = new LpDnpArrayInstance();
                array.AssignDotNetInstance(item);
                return (array);
            }
            else
            {
                LpDnpClassInstance instance = new LpDnpClassInstance();
                instance.AssignDotNetInstance(item);
                return (instance);
            }
        }

        #endregion
        #region Enumeration

        /// <summary>
        /// Same mapping as GetParameterVariantValue, applied to ReturnValue; its run-time type
        /// drives the mapping, and null comes back with EtNull.
        /// </summary>
        public object GetVariantReturnValue(out LpDnpMap.ExchangeType exchangeType, out string qualifiedReferenceClassName)
        {
            exchangeType = (mReturnValue == null) ? LpDnpMap.ExchangeType.EtNull : LpDnpMap.MapTypeToLpType(mReturnValue.GetType());
            qualifiedReferenceClassName = "";

            if (exchangeType == LpDnpMap.ExchangeType.EtReference)
            {
                Type type = mReturnValue.GetType();
                // Same naming rule as for slots, including the leading bare dot for a type in the
                // global namespace.
                qualifiedReferenceClassName = type.Namespace + "." + LpDnpAssembly.GenerateRdmlClassName( type );
                return (null);
            }
            else if (exchangeType == LpDnpMap.ExchangeType.EtEnumeration 
                || exchangeType == LpDnpMap.ExchangeType.EtEnumerationSet
                || exchangeType == LpDnpMap.ExchangeType.EtEnumerationBoolean
                )
            {
                // Same int conversion as for slots, so an enum value outside the int range throws
                // OverflowException here too.
                return( Convert.ChangeType(mReturnValue, typeof(int)) );
            }
            else
            {
                return (mReturnValue);
            }
        }

        #endregion

        #endregion
        #region Trigger Delegates 


        /// <summary>
        /// Trigger for events without arguments: nothing is copied in or out, and the callback is
        /// simply notified. No slot array is touched, so this form works even when the count was
        /// zero.
        /// </summary>
        internal void EventDelegate0()
        {
            mHookToUnmanagedWorld.EventTriggered();
        }
        /// <summary>
        /// The value handed back to the code that raised the event is what the host stored in
        /// ReturnValue, or default(RT), such as 0 or null, while ReturnValue is null.
        /// </summary>
        internal RT EventDelegate0R<RT>()
        {
            mHookToUnmanagedWorld.EventTriggered();
            // When RT is a value type, the cast is an unboxing, so the stored object must be
            // exactly RT; a boxed long for an RT of int throws InvalidCastException. mReturnValue
            // is never cleared in this class, so a value set during an earlier trigger is returned
            // again if nothing new is set this time.
            return ((RT)(mReturnValue ?? default(RT)));
        }

        #region Trigger Code with IN, one dimensional  Parameter

        /// <summary>
        /// The slot is filled before EventTriggered so the other side reads this call's argument. A
        /// value-type argument is boxed, so the slot holds its own copy of that value. The instance
        /// needs at least one slot.
        /// </summary>
        internal void EventDelegate1<PT1>(PT1 parameter1)
        {
            mParameterValues[0] = parameter1;
            mHookToUnmanagedWorld.EventTriggered();
        }
        /// <summary>
        /// The order is argument in, notify, then result. mReturnValue is read only after
        /// EventTriggered returns, which is what lets a value set during the callback reach the
        /// code that raised the event.
        /// </summary>
        internal RT EventDelegate1R<RT, PT1>(PT1 parameter1)
        {
            mParameterValues[0] = parameter1;
            mHookToUnmanagedWorld.EventTriggered();
            return ((RT)(mReturnValue ?? default(RT)));
        }

        #endregion


        #region Trigger Code with IN, two dimensional Parameter

        /// <summary>
        /// The slot index is the argument position minus one. With fewer than two slots, the second
        /// assignment throws IndexOutOfRangeException after slot 0 has already been overwritten,
        /// and the callback is not reached.
        /// </summary>
        internal void EventDelegate2<PT1, PT2>(PT1 parameter1, PT2 parameter2)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mHookToUnmanagedWorld.EventTriggered();
        }
        internal RT EventDelegate2R<RT, PT1, PT2>(PT1 parameter1, PT2 parameter2)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mHookToUnmanagedWorld.EventTriggered();
            return ((RT)(mReturnValue ?? default(RT)));
        }



        #endregion


        #region Trigger Code with IN, three dimensional Parameter

        /// <summary>
        /// Every by-value arity from one to ten follows this pattern. The generic type parameters
        /// only fix the method's signature, since the values land in the object array either way.
        /// </summary>
        internal void EventDelegate3<PT1, PT2, PT3>(PT1 parameter1, PT2 parameter2, PT3 parameter3)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mHookToUnmanagedWorld.EventTriggered();
        }
        internal RT EventDelegate3R<RT, PT1, PT2, PT3>(PT1 parameter1, PT2 parameter2, PT3 parameter3)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mHookToUnmanagedWorld.EventTriggered();
            return ((RT)(mReturnValue ?? default(RT)));
        }

        #endregion


        #region Trigger Code with IN, four dimensional Parameter

        /// <summary>
        /// Only slots 0 to 3 are written. An instance created with a count of 6 and fired through
        /// this four-argument form keeps whatever slots 4 and 5 held from earlier triggers.
        /// </summary>
        internal void EventDelegate4<PT1, PT2, PT3, PT4>(PT1 parameter1, PT2 parameter2, PT3 parameter3, PT4 parameter4)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mParameterValues[3] = parameter4;
            mHookToUnmanagedWorld.EventTriggered();
        }
        internal RT EventDelegate4R<RT, PT1, PT2, PT3, PT4>(PT1 parameter1, PT2 parameter2, PT3 parameter3, PT4 parameter4)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mParameterValues[3] = parameter4;
            mHookToUnmanagedWorld.EventTriggered();
            return ((RT)(mReturnValue ?? default(RT)));
        }


        #endregion


        #region Trigger Code with IN, five dimensional Parameter

        /// <summary>
        /// Five arguments fill slots 0 to 4; EventTriggered is reached only after all five are
        /// stored.
        /// </summary>
        internal void EventDelegate5<PT1, PT2, PT3, PT4, PT5>(PT1 parameter1, PT2 parameter2, PT3 parameter3, PT4 parameter4, PT5 parameter5)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mParameterValues[3] = parameter4;
            mParameterValues[4] = parameter5;
            mHookToUnmanagedWorld.EventTriggered();
        }
        internal RT EventDelegate5R<RT, PT1, PT2, PT3, PT4, PT5>(PT1 parameter1, PT2 parameter2, PT3 parameter3, PT4 parameter4, PT5 parameter5)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mParameterValues[3] = parameter4;
            mParameterValues[4] = parameter5;
            mHookToUnmanagedWorld.EventTriggered();
            return ((RT)(mReturnValue ?? default(RT)));
        }

        #endregion


        #region Trigger Code with IN, six dimensional Parameter

        internal void EventDelegate6<PT1, PT2, PT3, PT4, PT5, PT6>(PT1 parameter1, PT2 parameter2, PT3 parameter3, PT4 parameter4, PT5 parameter5, PT6 parameter6)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mParameterValues[3] = parameter4;
            mParameterValues[4] = parameter5;
            mParameterValues[5] = parameter6;
            mHookToUnmanagedWorld.EventTriggered();
        }
        internal RT EventDelegate6R<RT, PT1, PT2, PT3, PT4, PT5, PT6>(PT1 parameter1, PT2 parameter2, PT3 parameter3, PT4 parameter4, PT5 parameter5, PT6 parameter6)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mParameterValues[3] = parameter4;
            mParameterValues[4] = parameter5;
            mParameterValues[5] = parameter6;
            mHookToUnmanagedWorld.EventTriggered();
            return ((RT)(mReturnValue ?? default(RT)));
        }

        #endregion


        #region Trigger Code with IN, seven dimensional Parameter

        internal void EventDelegate7<PT1, PT2, PT3, PT4, PT5, PT6, PT7>(PT1 parameter1, PT2 parameter2, PT3 parameter3, PT4 parameter4, PT5 parameter5, PT6 parameter6, PT7 parameter7)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mParameterValues[3] = parameter4;
            mParameterValues[4] = parameter5;
            mParameterValues[5] = parameter6;
            mParameterValues[6] = parameter7;
            mHookToUnmanagedWorld.EventTriggered();
        }
        internal RT EventDelegate7R<RT, PT1, PT2, PT3, PT4, PT5, PT6, PT7>(PT1 parameter1, PT2 parameter2, PT3 parameter3, PT4 parameter4, PT5 parameter5, PT6 parameter6, PT7 parameter7)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mParameterValues[3] = parameter4;
            mParameterValues[4] = parameter5;
            mParameterValues[5] = parameter6;
            mParameterValues[6] = parameter7;
            mHookToUnmanagedWorld.EventTriggered();
            return ((RT)(mReturnValue ?? default(RT)));
        }

        #endregion


        #region Trigger Code with IN, eigth dimensional Parameter

        /// <summary>
        /// Eight arguments fill slots 0 to 7, so the instance needs a count of at least 8.
        /// </summary>
        internal void EventDelegate8<PT1, PT2, PT3, PT4, PT5, PT6, PT7, PT8>(PT1 parameter1, PT2 parameter2, PT3 parameter3, PT4 parameter4, PT5 parameter5, PT6 parameter6, PT7 parameter7, PT8 parameter8)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mParameterValues[3] = parameter4;
            mParameterValues[4] = parameter5;
            mParameterValues[5] = parameter6;
            mParameterValues[6] = parameter7;
            mParameterValues[7] = parameter8;
            mHookToUnmanagedWorld.EventTriggered();
        }
        internal RT EventDelegate8R<RT, PT1, PT2, PT3, PT4, PT5, PT6, PT7, PT8>(PT1 parameter1, PT2 parameter2, PT3 parameter3, PT4 parameter4, PT5 parameter5, PT6 parameter6, PT7 parameter7, PT8 parameter8)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mParameterValues[3] = parameter4;
            mParameterValues[4] = parameter5;
            mParameterValues[5] = parameter6;
            mParameterValues[6] = parameter7;
            mParameterValues[7] = parameter8;
            mHookToUnmanagedWorld.EventTriggered();
            return ((RT)(mReturnValue ?? default(RT)));
        }


        #endregion


        #region Trigger Code with IN, nine dimensional Parameter

        internal void EventDelegate9<PT1, PT2, PT3, PT4, PT5, PT6, PT7, PT8, PT9>(PT1 parameter1, PT2 parameter2, PT3 parameter3, PT4 parameter4, PT5 parameter5, PT6 parameter6, PT7 parameter7, PT8 parameter8, PT9 parameter9)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mParameterValues[3] = parameter4;
            mParameterValues[4] = parameter5;
            mParameterValues[5] = parameter6;
            mParameterValues[6] = parameter7;
            mParameterValues[7] = parameter8;
            mParameterValues[8] = parameter9;
            mHookToUnmanagedWorld.EventTriggered();
        }
        internal RT EventDelegate9R<RT, PT1, PT2, PT3, PT4, PT5, PT6, PT7, PT8, PT9>(PT1 parameter1, PT2 parameter2, PT3 parameter3, PT4 parameter4, PT5 parameter5, PT6 parameter6, PT7 parameter7, PT8 parameter8, PT9 parameter9)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mParameterValues[3] = parameter4;
            mParameterValues[4] = parameter5;
            mParameterValues[5] = parameter6;
            mParameterValues[6] = parameter7;
            mParameterValues[7] = parameter8;
            mParameterValues[8] = parameter9;
            mHookToUnmanagedWorld.EventTriggered();
            return ((RT)(mReturnValue ?? default(RT)));
        }


        #endregion


        #region Trigger Code with IN, ten dimensional Parameter

        /// <summary>
        /// Ten arguments fill slots 0 to 9, so the instance needs a count of at least 10.
        /// </summary>
        internal void EventDelegate10<PT1, PT2, PT3, PT4, PT5, PT6, PT7, PT8, PT9, PT10>(PT1 parameter1, PT2 parameter2, PT3 parameter3, PT4 parameter4, PT5 parameter5, PT6 parameter6, PT7 parameter7, PT8 parameter8, PT9 parameter9, PT10 parameter10)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mParameterValues[3] = parameter4;
            mParameterValues[4] = parameter5;
            mParameterValues[5] = parameter6;
            mParameterValues[6] = parameter7;
            mParameterValues[7] = parameter8;
            mParameterValues[8] = parameter9;
            mParameterValues[9] = parameter10;
            mHookToUnmanagedWorld.EventTriggered();
        }
        /// <summary>
        /// Largest returning arity; the same rule for reading the result after the callback and
        /// unboxing it as RT applies as for the smaller forms.
        /// </summary>
        internal RT EventDelegate10R<RT, PT1, PT2, PT3, PT4, PT5, PT6, PT7, PT8, PT9, PT10>(PT1 parameter1, PT2 parameter2, PT3 parameter3, PT4 parameter4, PT5 parameter5, PT6 parameter6, PT7 parameter7, PT8 parameter8, PT9 parameter9, PT10 parameter10)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mParameterValues[3] = parameter4;
            mParameterValues[4] = parameter5;
            mParameterValues[5] = parameter6;
            mParameterValues[6] = parameter7;
            mParameterValues[7] = parameter8;
            mParameterValues[8] = parameter9;
            mParameterValues[9] = parameter10;
            mHookToUnmanagedWorld.EventTriggered();
            return ((RT)(mReturnValue ?? default(RT)));
        }

        #endregion



        #region Trigger Code with IN, IN/OUT and OUT one dimensional Parameter

        /// <summary>
        /// The ref variants exist so that delegates with ref or out parameters can be matched by
        /// signature. The value a ref argument holds on entry is what lands in the slot, and the
        /// slot's value after EventTriggered is written back to the argument.
        /// </summary>
        internal void EventDelegate1_1<PT1>(ref PT1 parameter1)
        {
            mParameterValues[0] = parameter1;
            mHookToUnmanagedWorld.EventTriggered();
            // When PT1 is a value type, the cast unboxes. A slot set to null then throws
            // NullReferenceException, and a slot holding another type throws InvalidCastException.
            // In either case the argument keeps its incoming value.
            parameter1 = (PT1)mParameterValues[0];
        }
        internal RT EventDelegate1R_1<RT, PT1>(ref PT1 parameter1)
        {
            mParameterValues[0] = parameter1;
            mHookToUnmanagedWorld.EventTriggered();
            // The ref argument is written back before the result is read, so a failing cast on the
            // slot prevents the return as well.
            parameter1 = (PT1)mParameterValues[0];
            return ((RT)(mReturnValue ?? default(RT)));
        }


        #endregion


        #region Trigger Code with IN, INOUT and OUT, two dimensional Parameter
        /// <summary>
        /// Each digit after the underscore stands for one parameter in order, with 1 marking a ref
        /// parameter that is written back and 0 a by-value one. Here 10 means the first is ref and
        /// the second is not, so only slot 0 is copied back.
        /// </summary>
        internal void EventDelegate2_10<PT1, PT2>(ref PT1 parameter1, PT2 parameter2)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mHookToUnmanagedWorld.EventTriggered();
            parameter1 = (PT1)mParameterValues[0];
        }
        /// <summary>
        /// 01 pattern: the second argument alone is ref, so slot 1 is the only one copied back
        /// after the callback.
        /// </summary>
        internal void EventDelegate2_01<PT1, PT2>(PT1 parameter1, ref PT2 parameter2)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mHookToUnmanagedWorld.EventTriggered();
            parameter2 = (PT2)mParameterValues[1];
        }
        /// <summary>
        /// With both parameters ref, slot 0 is written back before slot 1. If the first cast
        /// throws, the second argument is not updated.
        /// </summary>
        internal void EventDelegate2_11<PT1, PT2>(ref PT1 parameter1, ref PT2 parameter2)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mHookToUnmanagedWorld.EventTriggered();
            parameter1 = (PT1)mParameterValues[0];
            parameter2 = (PT2)mParameterValues[1];
        }

        /// <summary>
        /// Returning form of the 10 pattern: slot 0 is copied back to the first argument, then
        /// mReturnValue is cast to RT.
        /// </summary>
        internal RT EventDelegate2R_10<RT, PT1, PT2>(ref PT1 parameter1, PT2 parameter2)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mHookToUnmanagedWorld.EventTriggered();
            parameter1 = (PT1)mParameterValues[0];
            return ((RT)(mReturnValue ?? default(RT)));
        }
        internal RT EventDelegate2R_01<RT, PT1, PT2>(PT1 parameter1, ref PT2 parameter2)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mHookToUnmanagedWorld.EventTriggered();
            parameter2 = (PT2)mParameterValues[1];
            return ((RT)(mReturnValue ?? default(RT)));
        }
        /// <summary>
        /// Both slots are copied back first, and the result is taken from mReturnValue last.
        /// </summary>
        internal RT EventDelegate2R_11<RT, PT1, PT2>(ref PT1 parameter1, ref PT2 parameter2)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mHookToUnmanagedWorld.EventTriggered();
            parameter1 = (PT1)mParameterValues[0];
            parameter2 = (PT2)mParameterValues[1];
            return ((RT)(mReturnValue ?? default(RT)));
        }

        #endregion


        #region Trigger Code with IN, INOUT(IN) and OUT three dimensional Parameter

        /// <summary>
        /// Three parameters give seven ref patterns, 100 through 111; 000 is the plain
        /// EventDelegate3. Each pattern appears here once without and once with a return value.
        /// </summary>
        internal void EventDelegate3_100<PT1, PT2, PT3>(ref PT1 parameter1, PT2 parameter2, PT3 parameter3)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mHookToUnmanagedWorld.EventTriggered();
            parameter1 = (PT1)mParameterValues[0];
        }
        internal void EventDelegate3_110<PT1, PT2, PT3>(ref PT1 parameter1, ref PT2 parameter2, PT3 parameter3)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mHookToUnmanagedWorld.EventTriggered();
            parameter1 = (PT1)mParameterValues[0];
            parameter2 = (PT2)mParameterValues[1];
        }
        /// <summary>
        /// In the 101 pattern, slots 0 and 2 are written back, while slot 1, the by-value second
        /// argument, is passed to the callback but never copied out.
        /// </summary>
        internal void EventDelegate3_101<PT1, PT2, PT3>(ref PT1 parameter1, PT2 parameter2, ref PT3 parameter3)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mHookToUnmanagedWorld.EventTriggered();
            parameter1 = (PT1)mParameterValues[0];
            parameter3 = (PT3)mParameterValues[2];
        }
        internal void EventDelegate3_010<PT1, PT2, PT3>(PT1 parameter1, ref PT2 parameter2, PT3 parameter3)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mHookToUnmanagedWorld.EventTriggered();
            parameter2 = (PT2)mParameterValues[1];
        }
        internal void EventDelegate3_011<PT1, PT2, PT3>(PT1 parameter1, ref PT2 parameter2, ref PT3 parameter3)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mHookToUnmanagedWorld.EventTriggered();
            parameter2 = (PT2)mParameterValues[1];
            parameter3 = (PT3)mParameterValues[2];
        }
        internal void EventDelegate3_001<PT1, PT2, PT3>(PT1 parameter1, PT2 parameter2, ref PT3 parameter3)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mHookToUnmanagedWorld.EventTriggered();
            parameter3 = (PT3)mParameterValues[2];
        }
        /// <summary>
        /// All three arguments are ref, so all three slots are copied back in order 0, 1, 2 after
        /// the callback.
        /// </summary>
        internal void EventDelegate3_111<PT1, PT2, PT3>(ref PT1 parameter1, ref PT2 parameter2, ref PT3 parameter3)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mHookToUnmanagedWorld.EventTriggered();
            parameter1 = (PT1)mParameterValues[0];
            parameter2 = (PT2)mParameterValues[1];
            parameter3 = (PT3)mParameterValues[2];
        }

        /// <summary>
        /// Returning form of the 100 pattern: after the callback, only the first argument is
        /// refreshed from its slot.
        /// </summary>
        internal RT EventDelegate3R_100<RT, PT1, PT2, PT3>(ref PT1 parameter1, PT2 parameter2, PT3 parameter3)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mHookToUnmanagedWorld.EventTriggered();
            parameter1 = (PT1)mParameterValues[0];
            return ((RT)(mReturnValue ?? default(RT)));
        }
        internal RT EventDelegate3R_110<RT, PT1, PT2, PT3>(ref PT1 parameter1, ref PT2 parameter2, PT3 parameter3)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mHookToUnmanagedWorld.EventTriggered();
            parameter1 = (PT1)mParameterValues[0];
            parameter2 = (PT2)mParameterValues[1];
            return ((RT)(mReturnValue ?? default(RT)));
        }
        internal RT EventDelegate3R_101<RT, PT1, PT2, PT3>(ref PT1 parameter1, PT2 parameter2, ref PT3 parameter3)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mHookToUnmanagedWorld.EventTriggered();
            parameter1 = (PT1)mParameterValues[0];
            parameter3 = (PT3)mParameterValues[2];
            return ((RT)(mReturnValue ?? default(RT)));
        }
        internal RT EventDelegate3R_010<RT, PT1, PT2, PT3>(PT1 parameter1, ref PT2 parameter2, PT3 parameter3)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mHookToUnmanagedWorld.EventTriggered();
            parameter2 = (PT2)mParameterValues[1];
            return ((RT)(mReturnValue ?? default(RT)));
        }
        internal RT EventDelegate3R_011<RT, PT1, PT2, PT3>(PT1 parameter1, ref PT2 parameter2, ref PT3 parameter3)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mHookToUnmanagedWorld.EventTriggered();
            parameter2 = (PT2)mParameterValues[1];
            parameter3 = (PT3)mParameterValues[2];
            return ((RT)(mReturnValue ?? default(RT)));
        }
        internal RT EventDelegate3R_001<RT, PT1, PT2, PT3>(PT1 parameter1, PT2 parameter2, ref PT3 parameter3)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mHookToUnmanagedWorld.EventTriggered();
            parameter3 = (PT3)mParameterValues[2];
            return ((RT)(mReturnValue ?? default(RT)));
        }
        /// <summary>
        /// Returning form of the 111 pattern: all three slots are copied back before the result is
        /// read.
        /// </summary>
        internal RT EventDelegate3R_111<RT, PT1, PT2, PT3>(ref PT1 parameter1, ref PT2 parameter2, ref PT3 parameter3)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mHookToUnmanagedWorld.EventTriggered();
            parameter1 = (PT1)mParameterValues[0];
            parameter2 = (PT2)mParameterValues[1];
            parameter3 = (PT3)mParameterValues[2];
            return ((RT)(mReturnValue ?? default(RT)));
        }

        #endregion


        #region Trigger Code with IN, INOUT and OUT, four dimensional Parameter

        /// <summary>
        /// Four parameters give fifteen ref patterns, 0001 through 1111, each present both as a
        /// void and as a returning form. In 1011, for example, slots 0, 2 and 3 are copied back
        /// after the callback.
        /// </summary>
        internal void EventDelegate4_1000<PT1, PT2, PT3, PT4>(ref PT1 parameter1, PT2 parameter2, PT3 parameter3, PT4 parameter4)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mParameterValues[3] = parameter4;
            mHookToUnmanagedWorld.EventTriggered();
            parameter1 = (PT1)mParameterValues[0];
        }
        internal void EventDelegate4_1100<PT1, PT2, PT3, PT4>(ref PT1 parameter1, ref PT2 parameter2, PT3 parameter3, PT4 parameter4)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mParameterValues[3] = parameter4;
            mHookToUnmanagedWorld.EventTriggered();
            parameter1 = (PT1)mParameterValues[0];
            parameter2 = (PT2)mParameterValues[1];
        }
        internal void EventDelegate4_1010<PT1, PT2, PT3, PT4>(ref PT1 parameter1, PT2 parameter2, ref PT3 parameter3, PT4 parameter4)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mParameterValues[3] = parameter4;
            mHookToUnmanagedWorld.EventTriggered();
            parameter1 = (PT1)mParameterValues[0];
            parameter3 = (PT3)mParameterValues[2];
        }
        internal void EventDelegate4_1011<PT1, PT2, PT3, PT4>(ref PT1 parameter1, PT2 parameter2, ref PT3 parameter3, ref PT4 parameter4)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mParameterValues[3] = parameter4;
            mHookToUnmanagedWorld.EventTriggered();
            parameter1 = (PT1)mParameterValues[0];
            parameter3 = (PT3)mParameterValues[2];
            parameter4 = (PT4)mParameterValues[3];
        }
        internal void EventDelegate4_1001<PT1, PT2, PT3, PT4>(ref PT1 parameter1, PT2 parameter2, PT3 parameter3, ref PT4 parameter4)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mParameterValues[3] = parameter4;
            mHookToUnmanagedWorld.EventTriggered();
            parameter1 = (PT1)mParameterValues[0];
            parameter4 = (PT4)mParameterValues[3];
        }
        internal void EventDelegate4_1110<PT1, PT2, PT3, PT4>(ref PT1 parameter1, ref PT2 parameter2, ref PT3 parameter3, PT4 parameter4)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mParameterValues[3] = parameter4;
            mHookToUnmanagedWorld.EventTriggered();
            parameter1 = (PT1)mParameterValues[0];
            parameter2 = (PT2)mParameterValues[1];
            parameter3 = (PT3)mParameterValues[2];
        }
        internal void EventDelegate4_1101<PT1, PT2, PT3, PT4>(ref PT1 parameter1, ref PT2 parameter2, PT3 parameter3, ref PT4 parameter4)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mParameterValues[3] = parameter4;
            mHookToUnmanagedWorld.EventTriggered();
            parameter1 = (PT1)mParameterValues[0];
            parameter2 = (PT2)mParameterValues[1];
            parameter4 = (PT4)mParameterValues[3];
        }
        /// <summary>
        /// All four arguments are ref and are copied back in slot order; a cast failure on one slot
        /// leaves the later arguments unchanged.
        /// </summary>
        internal void EventDelegate4_1111<PT1, PT2, PT3, PT4>(ref PT1 parameter1, ref PT2 parameter2, ref PT3 parameter3, ref PT4 parameter4)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mParameterValues[3] = parameter4;
            mHookToUnmanagedWorld.EventTriggered();
            parameter1 = (PT1)mParameterValues[0];
            parameter2 = (PT2)mParameterValues[1];
            parameter3 = (PT3)mParameterValues[2];
            parameter4 = (PT4)mParameterValues[3];
        }
        internal void EventDelegate4_0100<PT1, PT2, PT3, PT4>(PT1 parameter1, ref PT2 parameter2, PT3 parameter3, PT4 parameter4)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mParameterValues[3] = parameter4;
            mHookToUnmanagedWorld.EventTriggered();
            parameter2 = (PT2)mParameterValues[1];
        }
        internal void EventDelegate4_0110<PT1, PT2, PT3, PT4>(PT1 parameter1, ref PT2 parameter2, ref PT3 parameter3, PT4 parameter4)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mParameterValues[3] = parameter4;
            mHookToUnmanagedWorld.EventTriggered();
            parameter2 = (PT2)mParameterValues[1];
            parameter3 = (PT3)mParameterValues[2];
        }
        internal void EventDelegate4_0101<PT1, PT2, PT3, PT4>(PT1 parameter1, ref PT2 parameter2, PT3 parameter3, ref PT4 parameter4)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mParameterValues[3] = parameter4;
            mHookToUnmanagedWorld.EventTriggered();
            parameter2 = (PT2)mParameterValues[1];
            parameter4 = (PT4)mParameterValues[3];
        }
        internal void EventDelegate4_0111<PT1, PT2, PT3, PT4>(PT1 parameter1, ref PT2 parameter2, ref PT3 parameter3, ref PT4 parameter4)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mParameterValues[3] = parameter4;
            mHookToUnmanagedWorld.EventTriggered();
            parameter2 = (PT2)mParameterValues[1];
            parameter3 = (PT3)mParameterValues[2];
            parameter4 = (PT4)mParameterValues[3];
        }
        internal void EventDelegate4_0010<PT1, PT2, PT3, PT4>(PT1 parameter1, PT2 parameter2, ref PT3 parameter3, PT4 parameter4)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mParameterValues[3] = parameter4;
            mHookToUnmanagedWorld.EventTriggered();
            parameter3 = (PT3)mParameterValues[2];
        }
        internal void EventDelegate4_0011<PT1, PT2, PT3, PT4>(PT1 parameter1, PT2 parameter2, ref PT3 parameter3, ref PT4 parameter4)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mParameterValues[3] = parameter4;
            mHookToUnmanagedWorld.EventTriggered();
            parameter3 = (PT3)mParameterValues[2];
            parameter4 = (PT4)mParameterValues[3];
        }
        /// <summary>
        /// In the 0001 pattern, only the fourth argument is written back from slot 3.
        /// </summary>
        internal void EventDelegate4_0001<PT1, PT2, PT3, PT4>(PT1 parameter1, PT2 parameter2, PT3 parameter3, ref PT4 parameter4)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mParameterValues[3] = parameter4;
            mHookToUnmanagedWorld.EventTriggered();
            parameter4 = (PT4)mParameterValues[3];
        }

        /// <summary>
        /// Returning forms for four parameters start here and use the same digit patterns as the
        /// void forms above.
        /// </summary>
        internal RT EventDelegate4R_1000<RT, PT1, PT2, PT3, PT4>(ref PT1 parameter1, PT2 parameter2, PT3 parameter3, PT4 parameter4)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mParameterValues[3] = parameter4;
            mHookToUnmanagedWorld.EventTriggered();
            parameter1 = (PT1)mParameterValues[0];
            return ((RT)(mReturnValue ?? default(RT)));
        }
        internal RT EventDelegate4R_1100<RT, PT1, PT2, PT3, PT4>(ref PT1 parameter1, ref PT2 parameter2, PT3 parameter3, PT4 parameter4)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mParameterValues[3] = parameter4;
            mHookToUnmanagedWorld.EventTriggered();
            parameter1 = (PT1)mParameterValues[0];
            parameter2 = (PT2)mParameterValues[1];
            return ((RT)(mReturnValue ?? default(RT)));
        }
        internal RT EventDelegate4R_1010<RT, PT1, PT2, PT3, PT4>(ref PT1 parameter1, PT2 parameter2, ref PT3 parameter3, PT4 parameter4)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mParameterValues[3] = parameter4;
            mHookToUnmanagedWorld.EventTriggered();
            parameter1 = (PT1)mParameterValues[0];
            parameter3 = (PT3)mParameterValues[2];
            return ((RT)(mReturnValue ?? default(RT)));
        }
        internal RT EventDelegate4R_1011<RT, PT1, PT2, PT3, PT4>(ref PT1 parameter1, PT2 parameter2, ref PT3 parameter3, ref PT4 parameter4)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mParameterValues[3] = parameter4;
            mHookToUnmanagedWorld.EventTriggered();
            parameter1 = (PT1)mParameterValues[0];
            parameter3 = (PT3)mParameterValues[2];
            parameter4 = (PT4)mParameterValues[3];
            return ((RT)(mReturnValue ?? default(RT)));
        }
        internal RT EventDelegate4R_1001<RT, PT1, PT2, PT3, PT4>(ref PT1 parameter1, PT2 parameter2, PT3 parameter3, ref PT4 parameter4)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mParameterValues[3] = parameter4;
            mHookToUnmanagedWorld.EventTriggered();
            parameter1 = (PT1)mParameterValues[0];
            parameter4 = (PT4)mParameterValues[3];
            return ((RT)(mReturnValue ?? default(RT)));
        }
        internal RT EventDelegate4R_1110<RT, PT1, PT2, PT3, PT4>(ref PT1 parameter1, ref PT2 parameter2, ref PT3 parameter3, PT4 parameter4)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mParameterValues[3] = parameter4;
            mHookToUnmanagedWorld.EventTriggered();
            parameter1 = (PT1)mParameterValues[0];
            parameter2 = (PT2)mParameterValues[1];
            parameter3 = (PT3)mParameterValues[2];
            return ((RT)(mReturnValue ?? default(RT)));
        }
        internal RT EventDelegate4R_1101<RT, PT1, PT2, PT3, PT4>(ref PT1 parameter1, ref PT2 parameter2, PT3 parameter3, ref PT4 parameter4)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mParameterValues[3] = parameter4;
            mHookToUnmanagedWorld.EventTriggered();
            parameter1 = (PT1)mParameterValues[0];
            parameter2 = (PT2)mParameterValues[1];
            parameter4 = (PT4)mParameterValues[3];
            return ((RT)(mReturnValue ?? default(RT)));
        }
        /// <summary>
        /// All four ref arguments are refreshed before the result is read.
        /// </summary>
        internal RT EventDelegate4R_1111<RT, PT1, PT2, PT3, PT4>(ref PT1 parameter1, ref PT2 parameter2, ref PT3 parameter3, ref PT4 parameter4)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mParameterValues[3] = parameter4;
            mHookToUnmanagedWorld.EventTriggered();
            parameter1 = (PT1)mParameterValues[0];
            parameter2 = (PT2)mParameterValues[1];
            parameter3 = (PT3)mParameterValues[2];
            parameter4 = (PT4)mParameterValues[3];
            return ((RT)(mReturnValue ?? default(RT)));
        }
        internal RT EventDelegate4R_0100<RT, PT1, PT2, PT3, PT4>(PT1 parameter1, ref PT2 parameter2, PT3 parameter3, PT4 parameter4)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mParameterValues[3] = parameter4;
            mHookToUnmanagedWorld.EventTriggered();
            parameter2 = (PT2)mParameterValues[1];
            return ((RT)(mReturnValue ?? default(RT)));
        }
        internal RT EventDelegate4R_0110<RT, PT1, PT2, PT3, PT4>(PT1 parameter1, ref PT2 parameter2, ref PT3 parameter3, PT4 parameter4)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mParameterValues[3] = parameter4;
            mHookToUnmanagedWorld.EventTriggered();
            parameter2 = (PT2)mParameterValues[1];
            parameter3 = (PT3)mParameterValues[2];
            return ((RT)(mReturnValue ?? default(RT)));
        }
        internal RT EventDelegate4R_0101<RT, PT1, PT2, PT3, PT4>(PT1 parameter1, ref PT2 parameter2, PT3 parameter3, ref PT4 parameter4)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mParameterValues[3] = parameter4;
            mHookToUnmanagedWorld.EventTriggered();
            parameter2 = (PT2)mParameterValues[1];
            parameter4 = (PT4)mParameterValues[3];
            return ((RT)(mReturnValue ?? default(RT)));
        }
        internal RT EventDelegate4R_0111<RT, PT1, PT2, PT3, PT4>(PT1 parameter1, ref PT2 parameter2, ref PT3 parameter3, ref PT4 parameter4)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mParameterValues[3] = parameter4;
            mHookToUnmanagedWorld.EventTriggered();
            parameter2 = (PT2)mParameterValues[1];
            parameter3 = (PT3)mParameterValues[2];
            parameter4 = (PT4)mParameterValues[3];
            return ((RT)(mReturnValue ?? default(RT)));
        }
        internal RT EventDelegate4R_0010<RT, PT1, PT2, PT3, PT4>(PT1 parameter1, PT2 parameter2, ref PT3 parameter3, PT4 parameter4)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mParameterValues[3] = parameter4;
            mHookToUnmanagedWorld.EventTriggered();
            parameter3 = (PT3)mParameterValues[2];
            return ((RT)(mReturnValue ?? default(RT)));
        }
        internal RT EventDelegate4R_0011<RT, PT1, PT2, PT3, PT4>(PT1 parameter1, PT2 parameter2, ref PT3 parameter3, ref PT4 parameter4)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mParameterValues[3] = parameter4;
            mHookToUnmanagedWorld.EventTriggered();
            parameter3 = (PT3)mParameterValues[2];
            parameter4 = (PT4)mParameterValues[3];
            return ((RT)(mReturnValue ?? default(RT)));
        }
        /// <summary>
        /// Last four-parameter form: slot 3 is copied back to the fourth argument, then
        /// mReturnValue is cast to RT.
        /// </summary>
        internal RT EventDelegate4R_0001<RT, PT1, PT2, PT3, PT4>(PT1 parameter1, PT2 parameter2, PT3 parameter3, ref PT4 parameter4)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mParameterValues[3] = parameter4;
            mHookToUnmanagedWorld.EventTriggered();
            parameter4 = (PT4)mParameterValues[3];
            return ((RT)(mReturnValue ?? default(RT)));
        }

        #endregion

        /// <summary>
        /// The only five-parameter ref pattern is 00001, and it has no returning form. The last
        /// argument is written back from slot 4, while the other four are copied in only.
        /// </summary>
        internal void EventDelegate5_00001<PT1, PT2, PT3, PT4, PT5>(PT1 parameter1, PT2 parameter2, PT3 parameter3, PT4 parameter4, ref PT5 parameter5)
        {
            mParameterValues[0] = parameter1;
            mParameterValues[1] = parameter2;
            mParameterValues[2] = parameter3;
            mParameterValues[3] = parameter4;
            mParameterValues[4] = parameter5;
            mHookToUnmanagedWorld.EventTriggered();
            parameter5 = (PT5)mParameterValues[4];
        }

        #endregion // Trigger Delegates

        /// <summary>
        /// Event name as given at creation; read only through Name.
        /// </summary>
        protected String mName;
        /// <summary>
        /// Count as given, kept even when no slot array was made.
        /// </summary>
        protected short mParameterCount;
        /// <summary>
        /// One entry per event argument, indexed from 0. It is shared by the accessors and the
        /// trigger methods, and overwritten by each trigger up to that trigger's arity.
        /// </summary>
        protected object[] mParameterValues;
        /// <summary>
        /// Recorded flag; nothing in this class branches on it.
        /// </summary>
        protected bool mHasReturnValue;
        /// <summary>
        /// Result set through ReturnValue. It is read by each returning trigger after
        /// EventTriggered and by the return-value getters, and never reset in this class.
        /// </summary>
        protected object mReturnValue;
        /// <summary>
        /// Callback notified on each trigger and asked to release its side by DestroyInstance.
        /// </summary>
        protected LpDnpInstanceCallBack mHookToUnmanagedWorld;
        /// <summary>
        /// Sponsor registered on the lease; it stays null until InitializeLifetimeService runs.
        /// </summary>
        protected ISponsor mLeaseSponsor;
    }

    #endregion // LpDnpEventInstance
}
