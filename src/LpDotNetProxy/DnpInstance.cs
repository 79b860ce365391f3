using System;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;

namespace LpDotNetProxy   
{ 
//====================================================================================
public class LpDnpPropertyInstance : MarshalByRefObject
{
   // Allocate an instance of a .NET Framework class property within the assembly domain passed.

   public static LpDnpPropertyInstance Create(
      AppDomain assemblyDomain, // Delegates and enums are defined here - runtime will call them using this object
      string name,              // C# name of the property
      string uniqueName,        // System.Reflection.Propertyinfo.ToString() value, unique within the assembly
      short parameterCount      // Number of indexed parameters (static properties only)
      )
   {
      // CreateInstanceAndUnwrap builds the object inside assemblyDomain and hands back a proxy to
      // it. The argument array must match the public constructor (string, string, short) in count,
      // order and type, or no constructor is bound and the call throws.
      return (LpDnpPropertyInstance) assemblyDomain.CreateInstanceAndUnwrap(
          Assembly.GetExecutingAssembly().FullName,
          typeof( LpDnpPropertyInstance ).FullName,
          false,
          BindingFlags.Default,
          null,
          new object[] { name, uniqueName, parameterCount },
          null,
          null
          );
   } // Create

   // The constructor within the assembly defines how the property instance is constructed

   public LpDnpPropertyInstance( string name, string uniqueName, short parameterCount )   
   {
      mName = name;
      mUniqueName    = uniqueName;

      // A count of zero or less leaves Indexes null and IndexCount at 0. SetIndexValue and
      // SetIndexReferenceValue must not be called in that case.
      if ( parameterCount <= 0 )
         mIndexValues = null;
      else
         mIndexValues = new object[parameterCount];
   } // LpDnpPropertyInstance

   public object[] Indexes
   {  
      get                
      {  
         return mIndexValues;
      }  
   }  
 
   public int IndexCount
   {  
      get                
      {  
         if ( mIndexValues != null )
            return mIndexValues.Length;
         else
            return 0;
      }  
   }  

   //=============================================================================
   //
   public override object InitializeLifetimeService()
   {
      // Each remote call extends the lease to at least two minutes, and the sponsor gets two
      // minutes to answer a renewal request. The registered sponsor keeps the object alive through
      // idle gaps until DestroyInstance unregisters it.
      ILease lease = (ILease) base.InitializeLifetimeService();

      lease.InitialLeaseTime = TimeSpan.FromMinutes( 2 );
      lease.RenewOnCallTime = TimeSpan.FromMinutes( 2 );
      lease.SponsorshipTimeout = TimeSpan.FromMinutes( 2 );

      mLeaseSponsor = new LpDnpLeaseSponsor();
      lease.Register( mLeaseSponsor );

      return lease;
   } // InitializeLifetimeService

   /// <summary>
   /// Unregistering the sponsor does not free the object at once. It only lets the lease run out
   /// after the renew-on-call time passes with no calls.
   /// </summary>
   public void DestroyInstance()
   {
      ILease lease = (ILease) RemotingServices.GetLifetimeService( this );
      lease.Unregister( mLeaseSponsor );
   }

   // Set value for indexed values of a static property

   public void SetIndexValue( short ix, object value )
   {
      // ix must lie in 0 to parameterCount-1; any other value throws IndexOutOfRangeException.
      mIndexValues[ix] = value;
   } // SetIndexValue

   // Set references as indexes of a static property

   public void SetIndexReferenceValue(
      short ix,
      LpDnpClassInstance dnpInstance )
   {
      // Assign the index value of the new DnpInstance to the object within the Dnp array proxy
      mIndexValues[ix] = dnpInstance.DotNetRawValue;
   }

   /// <summary>
   /// The property is found by comparing PropertyInfo.ToString() with mUniqueName rather than by
   /// name alone. Indexers that share a name but differ in parameter types therefore stay distinct.
   /// Exactly one match is required.
   /// </summary>
   public PropertyInfo GetPropertyInfo( Type parentType )
   {
      // Use find member to look for our specific property.

      System.Reflection.MemberInfo[] members =
         parentType.FindMembers(
         MemberTypes.Property, 
         BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static, 
         new MemberFilter( DelegateToSearchForProperty), mUniqueName );

      // if we found our property, the member count should be one. If not, 
      // throw an error to let the assembly developer know the property was 
      // not found.

      if ( members.Length != 1 )
      {
         // The outer test already rules out a count of one, so one of these two branches always
         // throws.
         if ( members.Length > 1 )
            throw new Exception( "Property name (" + mUniqueName + ") is not unique." );
         else
            if ( members.Length <= 0 )
               throw new Exception( "Unique property name (" + mUniqueName + ") not found." );
      }
      return (PropertyInfo) members[0];
   }

   /// <summary>
   /// FindMembers passes mUniqueName through as the filter criteria, so the cast below expects a
   /// string.
   /// </summary>
   public static bool DelegateToSearchForProperty( System.Reflection.MemberInfo memberInfo, object uniqueName )
   {
      // Compare the strings representing this property.
      string s = memberInfo.ToString();
      string memberUniqueName = (string) uniqueName;
      if ( s == memberUniqueName )
         return true;
      else
         return false;
   }

   protected string       mName;
   protected string       mUniqueName;
   protected object[]     mIndexValues;

   protected ISponsor mLeaseSponsor;
}
//====================================================================================
public class LpDnpMethodInstance : MarshalByRefObject
{
   // Allocate an instance of a .NET Framework class method within the assembly domain passed.

   public static LpDnpMethodInstance Create(
      AppDomain assemblyDomain, // Delegates and enums are defined here - runtime will call them using this object
      string name,              // C# name of the method
      short parameterCount,     // Number of paramaters referenced by this method
      bool overloaded,               
      string dotNetName,        // extended as necesary to remove any reflection ambiguity - not currently needed
      string uniqueName)        // Signiture - used to resolve method overloading
   {
      // The argument array must match the five-parameter constructor in order and type for the
      // binder to find it.
      return (LpDnpMethodInstance) assemblyDomain.CreateInstanceAndUnwrap(
          Assembly.GetExecutingAssembly().FullName,
          typeof( LpDnpMethodInstance ).FullName,
          false,
          BindingFlags.Default,
          null,
          new object[] { name, parameterCount, overloaded, dotNetName, uniqueName },
          null,
          null
          );
   } // Create

   // The constructor within the assembly defines how the instance is constructed

   public LpDnpMethodInstance( string name, short parameterCount, bool overloaded, string dotNetName, string uniqueName )   
   {
      mName = name;

      if ( parameterCount <= 0 )
      {
         mParameterValues = null;
         mParameterState  = null;
      }
      else
      {
         mParameterValues = new object[parameterCount];
         mParameterState  = new LpDnpParameterState[parameterCount];
      }

      mOverloaded = overloaded;
      // dotNetName and uniqueName are kept whatever overloaded says, so a constructor can be
      // found by uniqueName; InvokeMethod looks a non-overloaded method up by Name alone.
      mDotNetName   = dotNetName;
      mUniqueName = uniqueName;
   } // LpDnpMethodInstance

   public String Name
   {  
      get                
      {  
         return mName;
      }  
   }  
 
   public object[] Parameters
   {  
      get                
      {  
         return mParameterValues;
      }  
   }  
 
   public object ReturnValue
   {  
      get
      {  
         return mReturnValue;
      }  
      set
      {  
         mReturnValue = value;
      }  
   }  
 
   public bool Overloaded
   {  
      get                
      {  
         return mOverloaded;
      }  
   }  
 
   public String DotNetName
   {
      get
      {
         return mDotNetName;
      }
   }

   public String UniqueName
   {
      get
      {
         return mUniqueName;
      }
   }

   //=============================================================================
   //
   public override object InitializeLifetimeService()
   {
      ILease lease = (ILease) base.InitializeLifetimeService();

      lease.InitialLeaseTime = TimeSpan.FromMinutes( 2 );
      lease.RenewOnCallTime = TimeSpan.FromMinutes( 2 );
      lease.SponsorshipTimeout = TimeSpan.FromMinutes( 2 );

      mLeaseSponsor = new LpDnpLeaseSponsor();
      lease.Register( mLeaseSponsor );

      return lease;
   } // InitializeLifetimeService

   public void DestroyInstance()
   {
      ILease lease = (ILease) RemotingServices.GetLifetimeService( this );
      lease.Unregister( mLeaseSponsor );
   }

   public void SetParameterValue( short ix, object value, bool byRef)
   {
      // Handle the exchange datatypes from the caller.

      mParameterValues[ix] = value;
      // The ByRef flag is stored per slot, so it must be set at the same index as the value.
      mParameterState[ix].ByRef = byRef;
   } // SetParameterValue

   // Set references as parameters

   public void SetParameterReferenceValue(
      short ix,
      LpDnpClassInstance dnpInstance,
      bool byRef)
   {
      // Assign the parameter value of the new DnpInstance to the array proxy
      mParameterValues[ix] = dnpInstance.DotNetRawValue;
      mParameterState[ix].ByRef = byRef;
   }

   // Get the actual parameter and method return values from the executed method for return to
   // to the script context.

   public object GetParameterValue( short ix )
   {
      // Enumeration values are handed back as Int32, so the script side sees a plain integer. A
      // null slot is handed back as null.
      LpDnpMap.ExchangeType typeConvert = ( mParameterValues[ix] == null ) ? LpDnpMap.ExchangeType.EtNull : LpDnpMap.MapTypeToLpType( mParameterValues[ix].GetType() );
      if ( typeConvert == LpDnpMap.ExchangeType.EtEnumeration ||
         typeConvert == LpDnpMap.ExchangeType.EtEnumerationSet ||
         typeConvert == LpDnpMap.ExchangeType.EtEnumerationBoolean )
         return Convert.ChangeType( mParameterValues[ix], typeof( System.Int32 ) );
      else
         return mParameterValues[ix];
   } // GetParameter

   public object GetParameterReferenceValue(short ix)
   {
      // Handle the exchange datatype from the executed method procedure

      object retObject = mParameterValues[ix];
      // An array result is wrapped in an array proxy so it can take CreateIterator. Any other
      // object is wrapped in a class proxy. Both wrappers are built in this domain.
      if ( retObject.GetType().IsArray )
      {
         LpDnpArrayInstance dnpArray =  new LpDnpArrayInstance();
         dnpArray.AssignDotNetInstance( retObject );
         retObject = dnpArray;
      }
      else
      {
         LpDnpClassInstance dnpClass =  new LpDnpClassInstance();
         dnpClass.AssignDotNetInstance( retObject );
         retObject = dnpClass;
      }
      return retObject;
   }

   public object GetParameterVariantValue( short ix, out LpDnpMap.ExchangeType exchangeType, out string qualifiedReferenceClassName )
   {
      // A null parameter value comes back as null with EtNull.
      exchangeType = ( mParameterValues[ix] == null ) ? LpDnpMap.ExchangeType.EtNull : LpDnpMap.MapTypeToLpType( mParameterValues[ix].GetType() );
      qualifiedReferenceClassName = "";

      if ( exchangeType == LpDnpMap.ExchangeType.EtReference )
      {
         // Generate the class name for the Reference class.

         System.Type type = mParameterValues[ix].GetType();
         // For references no value is returned. The caller uses the qualified name, the namespace
         // plus "." plus the generated class name, to build its own wrapper.
         qualifiedReferenceClassName = type.Namespace + "." + LpDnpAssembly.GenerateRdmlClassName( type );
         return null;
      }
      else
         if ( exchangeType == LpDnpMap.ExchangeType.EtEnumeration ||
            exchangeType == LpDnpMap.ExchangeType.EtEnumerationSet ||
            exchangeType == LpDnpMap.ExchangeType.EtEnumerationBoolean )
            return Convert.ChangeType( mParameterValues[ix], typeof( System.Int32 ) );
         else
            return mParameterValues[ix];
   } // GetParameterVariantValue

   // Get the state of the parameter variable

   public LpDnpParameterState GetParameterState( short ix )
   {
      return mParameterState[ix];
   }

   public void SetReturnValue( LpDnpClassInstance instance )
   {
      // The return value is placed into a wrapper the caller already owns, not a new one.
      instance.AssignDotNetInstance( mReturnValue );
   } // SetReturnValue

   public object GetReferenceReturnValue()
   {
      // Handle the exchange datatype from the executed method prodedure

      object retObject = mReturnValue;
      // A null return value throws on GetType, so this is only valid after a method that returned
      // an object.
      if ( retObject.GetType().IsArray )
      {
         LpDnpArrayInstance dnpArray =  new LpDnpArrayInstance();
         dnpArray.AssignDotNetInstance( retObject );
         retObject = dnpArray;
      }
      else
      {
         LpDnpClassInstance dnpClass =  new LpDnpClassInstance();
         dnpClass.AssignDotNetInstance( retObject );
         retObject = dnpClass;
      }
      return retObject;
   }

   public object GetVariantReturnValue( out LpDnpMap.ExchangeType exchangeType, out string qualifiedReferenceClassName )
   {
      // This applies the same mapping as GetParameterVariantValue, but to the method result.
      exchangeType = ( mReturnValue == null ) ? LpDnpMap.ExchangeType.EtNull : LpDnpMap.MapTypeToLpType( mReturnValue.GetType() );
      qualifiedReferenceClassName = "";

      if ( exchangeType == LpDnpMap.ExchangeType.EtReference )
      {
         // Generate the class name for the Reference class.

         System.Type type = mReturnValue.GetType();
         qualifiedReferenceClassName = type.Namespace + "." + LpDnpAssembly.GenerateRdmlClassName( type );
         return null;
      }
      else
         if ( exchangeType == LpDnpMap.ExchangeType.EtEnumeration ||
            exchangeType == LpDnpMap.ExchangeType.EtEnumerationSet ||
            exchangeType == LpDnpMap.ExchangeType.EtEnumerationBoolean )
         {
            // Enumerations come back as Int32, the same as enumeration parameters.
            return Convert.ChangeType( mReturnValue, typeof( System.Int32 ) );
         }
         else
            return mReturnValue;
   } // GetVariantReturnValue

   protected string     mName;
   protected object[]   mParameterValues;
   protected LpDnpParameterState[] mParameterState;
   protected object     mReturnValue;
   protected bool       mOverloaded;
   protected string     mDotNetName;
   protected string     mUniqueName;
     
   protected ISponsor   mLeaseSponsor;
}
//====================================================================================
public class LpDnpArrayInstance : LpDnpClassInstance
{
   // Allocate an instance of a .NET Framework class within the assembly domain passed.
   // The instance is constructed with a default constructor, i.e. clr calls the constructor.

   public static LpDnpArrayInstance Create(
      AppDomain assemblyDomain, // Delegates and enums are defined here - runtime will call them using this object
      string assemblyFile,      // The assembly file containing the needed class
      string className,         // The class name for the instance
      Usage usage               // Either a strutural declaration or an instance of the object
      )
   {
      return (LpDnpArrayInstance) assemblyDomain.CreateInstanceAndUnwrap(
          Assembly.GetExecutingAssembly().FullName,
          typeof( LpDnpArrayInstance ).FullName,
          false,
          BindingFlags.Default,
          null,
          new object[] { assemblyFile, className, usage },
          null,
          null
          );
   }

   // Allocate an instance of a .NET Framework class within the assembly domain passed.
   // The instance is constructed with a constructor taking parameters (supplied as Parameters
   // in the LpDnpmethodInstance).

   public static LpDnpArrayInstance Create(
      AppDomain assemblyDomain, // Delegates and enums are defined here - runtime will call them using this object
      string assemblyFile,      // The assembly file containing the needed class
      string className,         // The class name for the instance
      LpDnpMethodInstance constructorInstance   // The parameters required for a non default constructor
      )
   {
      return (LpDnpArrayInstance) assemblyDomain.CreateInstanceAndUnwrap(
          Assembly.GetExecutingAssembly().FullName,
          typeof( LpDnpArrayInstance ).FullName,
          false,
          BindingFlags.Default,
          null,
          new object[] { assemblyFile, className, constructorInstance },
          null,
          null
          );
   } // Create   

   public static LpDnpArrayInstance Create(
      AppDomain assemblyDomain // Delegates and enums are defined here - runtime will call them using this object
      )
   {
      return (LpDnpArrayInstance) assemblyDomain.CreateInstanceAndUnwrap(
          Assembly.GetExecutingAssembly().FullName,
          typeof( LpDnpArrayInstance ).FullName,
          false,
          BindingFlags.Default,
          null,
          null,
          null,
          null
          );
   }

   // The constructor within the assembly defines how the instance is constructed. The usage
   // parameter indicates a structural declaration only. In the structural mode, the actual
   // object is not create.

   public LpDnpArrayInstance( string assemblyFile, string className, Usage usage )   
   {  
      // Any failure below is passed on to the caller, so no half-built instance is returned.
      try
      {
         Assembly loadedAssembly = Assembly.LoadFrom( assemblyFile );
         mClassType = loadedAssembly.GetType( className );
         SetControlType( mClassType );
         // GetArrayRank throws when className is not an array type; the catch below passes it on.
         int rank = mClassType.GetArrayRank();
         int[] arraySizes = new int[rank];

         // We need to create a dimensioned array that is not dimensioned to the maximum size.

         for ( int i=0; i < rank; i++ )
            arraySizes[i] = 100;

         // Structural usage records only the type. mClassInstance stays unset, so no array exists
         // to invoke on.
         if ( usage == Usage.Instance )
         {
            // If we are instantiating this array, we must create in somehow. The object is
            // in a loaded assembly, and therefore the runtime has no knowledge of it. Arrays
            // cannot currently be created from their class type, therefore, we instantiate
            // an array of the basis type.

            mClassInstance = Array.CreateInstance( mClassType.GetElementType(), arraySizes );
         } // Usage.Instance
      } 
      catch ( Exception )
      {
         throw;
      }
   } // LpDnpArrayInstance

   // The constructor within the assembly defines how the instance is constructed. In this case,
   // the constructor takes parameters.
   //
   // The constructorInstance (LpDnpMethodInstance) supplies both the parameters and the parameter count.
	
   public LpDnpArrayInstance( string assemblyFile, string className, LpDnpMethodInstance constructorInstance )
      : base( assemblyFile, className, constructorInstance ) {}

   // Must provide the constructor for AppDomain.CreateInstanceAndUnwrap() - see
   // the static Create() methods above.

   public LpDnpArrayInstance ()
   { 
   }

   //============================================================================
   // Method Invocation
   //============================================================================
   // This is the invoke method on the type that allows specific exceptions
   // to be handled. The else statement passes non-specifc Get, Set and
   // Constructor invokations to the base class, which handles these cases
   // in a generic manner.

   public override void InvokeMethod( LpDnpMethodInstance method )
   {
      // CreateIterator is served by the array's GetEnumerator. The enumerator is wrapped in
      // LpArrayHandler and returned through ReturnValue. All other names go to the base class.
      if ( method.Name == "CreateIterator" )
      {
         MethodInfo mi = mClassType.GetMethod( "GetEnumerator" );
         method.ReturnValue =
            new LpArrayHandler( (System.Collections.IEnumerator) mi.Invoke( mClassInstance, method.Parameters ) );
      }
      else
         base.InvokeMethod( method );
   } // InvokeMethod
}
//======================================================================================
abstract public class LpDnpInstanceCallBack : MarshalByRefObject
{
   // Lease sponsorship
   //
   public override object InitializeLifetimeService()
   {
      ILease lease = (ILease) base.InitializeLifetimeService();

      lease.InitialLeaseTime = TimeSpan.FromMinutes( 2 );
      lease.RenewOnCallTime = TimeSpan.FromMinutes( 2 );
      lease.SponsorshipTimeout = TimeSpan.FromMinutes( 2 );

      mLeaseSponsor = new LpDnpLeaseSponsor();
      lease.Register( mLeaseSponsor );

      return lease;
   }

   /// <summary>
   /// The sponsor registered in InitializeLifetimeService is removed here. After that the callback
   /// object lives only while its lease keeps being renewed by calls.
   /// </summary>
   public void DestroyInstance()
   {
      ILease lease = (ILease) RemotingServices.GetLifetimeService( this );
      lease.Unregister( mLeaseSponsor );
   }

   /// <summary>
   /// Raised into the script side when a subscribed .NET event fires. Subclasses supply the
   /// handling.
   /// </summary>
   abstract public void EventTriggered();

   protected ISponsor mLeaseSponsor;
}
//======================================================================================
} // namespace LpDotNetProxy
