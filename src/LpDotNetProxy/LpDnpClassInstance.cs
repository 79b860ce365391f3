/*
 * Wraps a .NET object, or a type alone for static members, created inside a chosen AppDomain and
 * reached from outside it through remoting. It gives reflection-based access to methods, fields,
 * properties, enum values and events, and can host Windows Forms or WPF controls in a parent
 * window or panel. The Create overloads run the matching constructor inside the target domain, and
 * the constructor loads the assembly from its path and fills mClassType, mClassInstance and the
 * control kind. Every Invoke member then works on those two fields. Reference results come back
 * rewrapped through AssignDotNetInstance. A control is shown with RealizeControl and then sized
 * with ResizeControl.
 */
using DALTAVO;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Interop;

namespace LpDotNetProxy
{
	public class LpDnpClassInstance: MarshalByRefObject
	{
		#region Constructors and Destructor
		/// <summary>
		/// The argument array of three items (string, string, Usage) makes CreateInstanceAndUnwrap
		/// pick the constructor taking the same three types.
		/// </summary>
		public static LpDnpClassInstance Create(AppDomain assemblyDomain, string assemblyFile, string className, Usage usage)
		{
			// Because the class derives from MarshalByRefObject, the caller gets back a proxy, and
			// every later call on it runs inside assemblyDomain.
			return (LpDnpClassInstance) assemblyDomain.CreateInstanceAndUnwrap(
				Assembly.GetExecutingAssembly().FullName,
				typeof(LpDnpClassInstance).FullName,
				false,
				BindingFlags.Default,
				null,
				new object[] { assemblyFile, className, usage },
				null,
                null);
		}

		/// <summary>
		/// Passing an LpDnpMethodInstance as the third argument selects the constructor that finds
		/// and calls a specific constructor of the wrapped class.
		/// </summary>
		public static LpDnpClassInstance Create(AppDomain assemblyDomain, string assemblyFile, string className, LpDnpMethodInstance constructorInstance)
		{
			return (LpDnpClassInstance) assemblyDomain.CreateInstanceAndUnwrap(
				Assembly.GetExecutingAssembly().FullName,
				typeof(LpDnpClassInstance).FullName,
				false,
				BindingFlags.Default,
				null,
				new object[] { assemblyFile, className, constructorInstance },
				null,
                null);
		}

		/// <summary>
		/// The four-item argument array selects the constructor that closes a generic type over
		/// genericTypes.
		/// </summary>
		public static LpDnpClassInstance Create(AppDomain assemblyDomain, string assemblyFile, string className, Type[] genericTypes, Usage usage)
		{
			return (LpDnpClassInstance) assemblyDomain.CreateInstanceAndUnwrap(
				Assembly.GetExecutingAssembly().FullName,
				typeof(LpDnpClassInstance).FullName,
				false,
				BindingFlags.Default,
				null,
				new object[] { assemblyFile, className, genericTypes, usage },
				null,
                null);
		}

		/// <summary>
		/// With a null argument array, the parameterless constructor runs, and the wrapper stays
		/// empty until AssignDotNetInstance is called on the proxy.
		/// </summary>
		public static LpDnpClassInstance Create(AppDomain assemblyDomain)
		{
			return (LpDnpClassInstance)assemblyDomain.CreateInstanceAndUnwrap(
				Assembly.GetExecutingAssembly().FullName,
				typeof(LpDnpClassInstance).FullName,
				false,
				BindingFlags.Default,
				null,
				null,
				null,
				null);
		}

		/// <summary>
		/// Any usage other than Usage.Instance leaves mClassInstance null, so only static members
		/// can be reached through the wrapper.
		/// </summary>
		public LpDnpClassInstance(string assemblyFile, string className, Usage usage)
		{
			Assembly assembly = Assembly.LoadFrom(assemblyFile);
			mClassType = assembly.GetType(className);
			SetControlType(mClassType);
			if (usage == Usage.Instance)
			{
				// An array type gets an instance with 100 elements in each dimension; for example,
				// a rank-2 type gives a 100 by 100 array.
				if (mClassType.IsArray)
				{
					int dimensions = mClassType.GetArrayRank();
					int[] arraySizes = new int[dimensions];
					for (int index = 0; index < dimensions; ++index)
					{
						arraySizes[index] = 100;
					}
					mClassInstance = Array.CreateInstance(mClassType.GetElementType(), arraySizes);
				}
				else
				{
					// Assembly.CreateInstance calls the type's public parameterless constructor.
					mClassInstance = assembly.CreateInstance(className);
				}
			}
			else
			{
				mClassInstance = null;
			}
            // Starting at 0 by 0 means that a first ResizeControl call asking for 0 by 0 is
            // skipped as unchanged.
            mCurrentSize = new System.Drawing.Size(0, 0);
			mDesignPanel = null;
		}

		/// <summary>
		/// Resolves the constructor from the runtime types of the supplied arguments, then falls
		/// back to matching its printed signature against UniqueName, and calls it with the
		/// Parameters array.
		/// </summary>
		public LpDnpClassInstance(string assemblyFile, string className, LpDnpMethodInstance constructorInstance)
		{
			Assembly assembly = Assembly.LoadFrom(assemblyFile);
			mClassType = assembly.GetType(className);
			SetControlType(mClassType);
			ConstructorInfo constructor = null;
			Type[] parameterTypes;
			if (constructorInstance.Parameters != null)
			{
				parameterTypes = new Type[constructorInstance.Parameters.Length];
				short index = 0;
				foreach (object param in constructorInstance.Parameters)
				{
					Type paramType = param.GetType();
					// A by-ref parameter is looked up as T&; for example, arguments (5, "a") with
					// the second marked ByRef give {Int32, String&}.
					if (constructorInstance.GetParameterState(index).ByRef)
					{
						paramType = paramType.MakeByRefType();
					}
					parameterTypes[index++] = paramType;
				}
			}
			else
			{
				parameterTypes = new Type[0];
			}
			// This is an exact match on types, so an argument whose runtime type differs from the
			// declared one (an Int32 for an Int64 parameter) falls through to the signature-string
			// search below.
			constructor = mClassType.GetConstructor(parameterTypes);
			if (constructor == null)
			{
				foreach (ConstructorInfo info in mClassType.GetConstructors())
				{
					// ConstructorInfo.ToString() gives text such as "Void .ctor(Int64)", which
					// must equal UniqueName exactly.
					if (info.ToString() == constructorInstance.UniqueName)
					{
						constructor = info;
						break;
					}
				}
				if (constructor == null)
				{
					throw (new Exception("Unable to find overridden constructor (" + constructorInstance.DotNetName.ToString() + ")"));
				}
			}
			// Invoke writes by-ref results back into the same Parameters array, so the caller
			// reads out-values from constructorInstance.Parameters.
			mClassInstance = constructor.Invoke(constructorInstance.Parameters);
            mCurrentSize = new System.Drawing.Size(0, 0);
			mDesignPanel = null;
		}

		public LpDnpClassInstance(string assemblyFile, string className, Type[] genericTypes, Usage usage)
		{
			Assembly assembly = Assembly.LoadFrom(assemblyFile);
			// The type lookup throws if not found and ignores case; with Usage.Static no object
			// is created and only the constructed type is kept, for static member calls.
			Type classType = assembly.GetType(className, true, true).MakeGenericType(genericTypes);
			if (usage == Usage.Instance)
			{
				mClassInstance = Activator.CreateInstance(classType);
				// For Usage.Instance the type is taken from the created object, so control
				// detection runs only when an instance exists.
				mClassType = mClassInstance.GetType();
				SetControlType(mClassType);
			}
			else
			{
				mClassInstance = null;
				mClassType = classType;
			}
            mCurrentSize = new System.Drawing.Size(0, 0);
			mDesignPanel = null;
		}

		/// <summary>
		/// Leaves mClassType null, and the control kind at its default of NotControl, until
		/// AssignDotNetInstance supplies an object.
		/// </summary>
		public LpDnpClassInstance()
		{
			mDesignPanel = null;
		}
		#endregion

		#region Public Type Declarations
		/// <summary>
		/// NotControl is value 0, so a wrapper whose type was never classified counts as not being
		/// a control.
		/// </summary>
		public enum ControlType
		{
			NotControl,
			Win32,
			Wpf
		}

		public enum ControlSubType
		{
			Standard,		//Forms control
			Container		//Form or UserControl
		}

		/// <summary>
		/// Instance starts at 1 and Static is 2, so a zero value is neither; the constructors treat
		/// anything other than Instance as static.
		/// </summary>
		public enum Usage
		{
			Instance = 1,
			Static
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Used by the reference setters to store the wrapped object of another wrapper rather than
		/// the wrapper itself.
		/// </summary>
		public object DotNetRawValue
		{
			get { return mClassInstance; }
		}

		public ControlType RenderType
		{
			get { return mControlType; }
		}

		/// <summary>
		/// Returns the Forms control's own handle, or the HwndSource window that RealizeControl
		/// creates for a WPF control under a Win32 parent. In every other case, including a WPF
		/// control placed in a WPF panel, it returns IntPtr.Zero.
		/// </summary>
		public IntPtr WindowHandle
		{
			get
			{
				IntPtr hWnd = IntPtr.Zero;
				switch (mControlType)
				{
					case ControlType.Win32: hWnd = ((System.Windows.Forms.Control)mClassInstance).Handle;
						break;
					case ControlType.Wpf: if (m_hWndSource != null) { hWnd = m_hWndSource.Handle; }
						break;
				}
				return hWnd;
			}
		}
		#endregion

		#region Protected Member Declarations and External Desktop Functions
		/// <summary>
		/// WS_CHILD and WS_VISIBLE are combined as the HwndSource window style, so the hosting
		/// window appears at once as a child of the parent window.
		/// </summary>
		public const uint WS_CHILD = 0x40000000;
		public const uint WS_VISIBLE = 0x10000000;

		/// <summary>
		/// SetParent lets RealizeControl move a native window under the host's parent window, and
		/// SendMessage is used by ShowMnemonics.
		/// </summary>
		[DllImport("USER32.DLL")]
		private static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);
		[DllImport("USER32.DLL", CharSet = CharSet.Auto)]
		private static extern IntPtr SendMessage(IntPtr hWnd, int uiMsg, int wParam, int lParam);
		#endregion

		#region Protected Members
		/// <summary>
		/// Null for a static-usage wrapper; otherwise the object that every reflection call
		/// targets.
		/// </summary>
		protected object mClassInstance;
		/// <summary>
		/// Created on the first design-mode realize and reused after that; ResizeControl keeps its
		/// size in step with the control.
		/// </summary>
		protected System.Windows.Forms.Panel mDesignPanel;

		protected Type mClassType;
		/// <summary>
		/// Last size applied by ResizeControl, used to skip repeated resizes with the same values.
		/// </summary>
		protected System.Drawing.Size mCurrentSize;
		protected ControlType mControlType;
		protected ControlSubType mControlSubType;
		protected HwndSource m_hWndSource;
		/// <summary>
		/// Set in InitializeLifetimeService and unregistered in DestroyInstance.
		/// </summary>
		protected ISponsor mLeaseSponsor;
		#endregion

		#region Lifetime Services
		/// <summary>
		/// Remoting calls this when the object is first marshalled. The lease starts at 2 minutes,
		/// each call extends it to at least 2 minutes, and on expiry the lease waits up to 2
		/// minutes for the sponsor, whose Renewal grants 5 minutes more. The object therefore stays
		/// alive while the sponsor is registered.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			ILease lease = (ILease)base.InitializeLifetimeService();
			lease.InitialLeaseTime = System.TimeSpan.FromMinutes(2);
			lease.RenewOnCallTime = System.TimeSpan.FromMinutes(2);
			lease.SponsorshipTimeout = System.TimeSpan.FromMinutes(2);
			mLeaseSponsor = new LpDnpLeaseSponsor();
		    lease.Register(mLeaseSponsor);
		    return lease;
		}
		#endregion

		#region Method and Property Access
		/// <summary>
		/// The instance must not be null, because the type and control kind are taken from its
		/// runtime type.
		/// </summary>
		public void AssignDotNetInstance(object instance)
		{
			mClassInstance = instance;
			mClassType = mClassInstance.GetType();
			SetControlType(mClassType);
		}

		/// <summary>
		/// Maps each generic argument of the wrapped type through LpDnpMap; a non-generic type
		/// gives an empty list.
		/// </summary>
		public List
			<LpDnpMap.ExchangeType> GetGenericTypes()
		{
			List
				<LpDnpMap.ExchangeType> lpTypes = new List
				<LpDnpMap.ExchangeType>();
			foreach (Type type in mClassType.GetGenericArguments())
			{
				lpTypes.Add(LpDnpMap.MapTypeToLpType(type));
			}
			return lpTypes;
		}

		/// <summary>
		/// With the sponsor removed, nothing renews the lease, so the remoting object can lapse
		/// after its current lease time.
		/// </summary>
		public void DestroyInstance()
		{
            ((ILease)RemotingServices.GetLifetimeService(this)).Unregister(mLeaseSponsor); 
            mClassInstance = null;
		}

		/// <summary>
		/// WPF is tested before Forms. The container test is separate, because Form and UserControl
		/// derive from ContainerControl while other Forms controls do not. The tests use the type
		/// only, so a static-usage wrapper is classified too.
		/// </summary>
		protected void SetControlType(Type type)
		{
			if (typeof(System.Windows.Controls.Control).IsAssignableFrom(type))
			{
				mControlType = ControlType.Wpf;
			}
			else if (typeof(System.Windows.Forms.Control).IsAssignableFrom(type))
			{
				mControlType = ControlType.Win32;
			}
			else
			{
				mControlType = ControlType.NotControl;
			}
			if (typeof(System.Windows.Forms.ContainerControl).IsAssignableFrom(type))
			{
				mControlSubType = ControlSubType.Container;
			}
			else
			{
				mControlSubType = ControlSubType.Standard;
			}
		}

		/// <summary>
		/// An overloaded method is resolved by DotNetName and the runtime argument types, the same
		/// way the constructor above resolves constructors. A non-overloaded method is resolved by
		/// Name alone, and GetMethod throws AmbiguousMatchException if several public methods share
		/// that name.
		/// </summary>
		public virtual void InvokeMethod(LpDnpMethodInstance methodInstance)
		{
			MethodInfo methodInfo = null;
			if (methodInstance.Overloaded)
			{
				Type[] parameterTypes;
				if (methodInstance.Parameters != null)
				{
					parameterTypes = new Type[methodInstance.Parameters.Length];
					short index = 0;
					foreach (object param in methodInstance.Parameters)
					{
						Type paramType = param.GetType();
						if (methodInstance.GetParameterState(index).ByRef)
						{
							paramType = paramType.MakeByRefType();
						}
						parameterTypes[index++] = paramType;
					}
				}
				else
				{
					parameterTypes = new Type[0];
				}
				methodInfo = mClassType.GetMethod(methodInstance.DotNetName, parameterTypes);
				if (methodInfo == null)
				{
					foreach (MethodInfo info in mClassType.GetMethods())
					{
						if (info.ToString() == methodInstance.UniqueName)
						{
							methodInfo = info;
							break;
						}
					}
					if (methodInfo == null)
					{
						throw (new Exception("Unable to find overridden method (" + methodInstance.DotNetName.ToString() + ")"));
					}
				}
			}
			else
			{
				methodInfo = mClassType.GetMethod(methodInstance.Name);
			}
			// CreateIterator on an enumerable type is answered with GetEnumerator wrapped in a
			// collection handler rather than with a method of that name. Where GetEnumerator is
			// only an explicit interface member, IEnumerable's own is called.
			if (methodInstance.Name == "CreateIterator" && typeof(System.Collections.IEnumerable).IsAssignableFrom(mClassType))
			{
				methodInfo = mClassType.GetMethod("GetEnumerator") ?? typeof(System.Collections.IEnumerable).GetMethod("GetEnumerator");
				methodInstance.ReturnValue = new LpCollectionHandler(methodInfo.Invoke(mClassInstance, methodInstance.Parameters));
			}
			else
			{
				// For each by-ref parameter of enum type, the incoming value is replaced by the
				// enum value of the same number before the call. For example, 2 passed for a ref
				// parameter of an enum type becomes that enum's member with value 2.
				ushort index = 0;
				foreach (ParameterInfo paramInfo in methodInfo.GetParameters())
				{
					if (paramInfo.ParameterType.IsByRef)
					{
						if (paramInfo.ParameterType.GetElementType().IsEnum == true)
						{
							methodInstance.Parameters[index] = Enum.ToObject(paramInfo.ParameterType.GetElementType(), methodInstance.Parameters[index]);
						}
					}
					index++;
				}
                // By-ref results are written back into methodInstance.Parameters by Invoke, next
                // to the return value.
                methodInstance.ReturnValue = methodInfo.Invoke(mClassInstance, methodInstance.Parameters);
			}
		}

		/// <summary>
		/// Every enum type has an instance field named value__ that holds its underlying number;
		/// this reads it from the boxed enum.
		/// </summary>
		public object InvokeGetEnum()
		{
			return mClassType.GetField("value__").GetValue(mClassInstance);
		}

		/// <summary>
		/// Setting value__ changes the boxed enum held in mClassInstance in place.
		/// </summary>
		public void InvokeSetEnum(object value)
		{
			mClassType.GetField("value__").SetValue(mClassInstance, value);
		}

		/// <summary>
		/// Only public fields are found by GetField(name); a static field works with a null
		/// instance.
		/// </summary>
		public object InvokeGetVariable(string name)
		{
			return mClassType.GetField(name).GetValue(mClassInstance);
		}

		/// <summary>
		/// Arrays are wrapped in LpDnpArrayInstance and any other value in a new LpDnpClassInstance
		/// created in this domain, so the caller gets a proxy instead of a copy.
		/// </summary>
		public object InvokeGetReferenceVariable(string name)
		{
			object value = mClassType.GetField(name).GetValue(mClassInstance);
			if (value.GetType().IsArray)
			{
				LpDnpArrayInstance dnpInstance = new LpDnpArrayInstance();
				dnpInstance.AssignDotNetInstance(value);
				value = dnpInstance;
			}
			else
			{
				LpDnpClassInstance dnpInstance = new LpDnpClassInstance();
				dnpInstance.AssignDotNetInstance(value);
				value = dnpInstance;
			}
			return value;
		}

		/// <summary>
		/// The exchange type decides the returned form. A reference returns null, with the
		/// namespace-qualified class name in the out parameter. The three enumeration kinds return
		/// an Int32; for example, an enum value with number 3 returns 3. Any other type returns the
		/// raw field value.
		/// </summary>
		public object InvokeGetVariantVariable(string name, out LpDnpMap.ExchangeType exchangeType, out string qualifiedReferenceClassName)
		{
			System.Reflection.FieldInfo fieldInfo = mClassType.GetField(name);
			object value = fieldInfo.GetValue(mClassInstance);
			// A null value comes back as null with EtNull.
			exchangeType = (value == null) ? LpDnpMap.ExchangeType.EtNull : LpDnpMap.MapTypeToLpType(value.GetType());
			qualifiedReferenceClassName = "";
			if (exchangeType == LpDnpMap.ExchangeType.EtReference)
			{
				Type valueType = value.GetType();
				qualifiedReferenceClassName = valueType.Namespace + "." + LpDnpAssembly.GenerateRdmlClassName(valueType);
				value = null;
			}
			else if (exchangeType == LpDnpMap.ExchangeType.EtEnumeration ||
					  exchangeType == LpDnpMap.ExchangeType.EtEnumerationSet ||
					  exchangeType == LpDnpMap.ExchangeType.EtEnumerationBoolean)
			{
				value = Convert.ChangeType(fieldInfo.GetValue(mClassInstance), typeof(int));        
			}
			else
			{
				value = fieldInfo.GetValue(mClassInstance);
			}
			return value;
		}

		public void InvokeSetVariable(string name, object value)
		{
			mClassType.GetField(name).SetValue(mClassInstance, value);
		}

		public void InvokeSetReferenceVariable(string name, LpDnpClassInstance dnpInstance)
		{
			mClassType.GetField(name).SetValue(mClassInstance, dnpInstance.DotNetRawValue);
		}

		/// <summary>
		/// Index types come from the runtime types of the index values; for example, Indexes {5}
		/// looks for an indexer taking Int32. If none matches, propertyInstance.GetPropertyInfo
		/// resolves it instead.
		/// </summary>
		public object InvokeGetProperty(string name, LpDnpPropertyInstance propertyInstance)
		{
			PropertyInfo propertyInfo;
			int indexCount = propertyInstance.IndexCount;
			if (indexCount > 0)
			{
				Type[] indexTypes = new Type[indexCount];
				for (short index = 0; index < indexCount; ++index)
				{
					indexTypes[index] = propertyInstance.Indexes[index].GetType();
				}
				propertyInfo = mClassType.GetProperty(name, indexTypes);
				if (propertyInfo == null)
				{
					propertyInfo = propertyInstance.GetPropertyInfo(mClassType);
				}
			}
			else
			{
				propertyInfo = mClassType.GetProperty(name);
			}
			// The test here is on the declared property type, so an enum-typed property is
			// returned as its Int32 number.
			if (propertyInfo.PropertyType.IsEnum)
			{
				return Convert.ChangeType(propertyInfo.GetValue(mClassInstance, propertyInstance.Indexes), typeof(int));        
			}
			else
			{
				return propertyInfo.GetValue(mClassInstance, propertyInstance.Indexes);
			}
		}

		/// <summary>
		/// Resolves the property the same way as InvokeGetProperty, then wraps the value as
		/// InvokeGetReferenceVariable does.
		/// </summary>
		public object InvokeGetReferenceProperty(string name, LpDnpPropertyInstance propertyInstance)
		{
			PropertyInfo propertyInfo;
			int indexCount = propertyInstance.IndexCount;
			if (indexCount > 0)
			{
				Type[] indexTypes = new Type[indexCount];
				for (short index = 0; index < indexCount; ++index)
				{
					indexTypes[index] = propertyInstance.Indexes[index].GetType();
				}
				propertyInfo = mClassType.GetProperty(name, indexTypes);
				if (propertyInfo == null)
				{
					propertyInfo = propertyInstance.GetPropertyInfo(mClassType);
				}
			}
			else
			{
				propertyInfo = mClassType.GetProperty(name);
			}
			object value = propertyInfo.GetValue(mClassInstance, propertyInstance.Indexes);
			if (value.GetType().IsArray)
			{
				LpDnpArrayInstance dnpInstance = new LpDnpArrayInstance();
				dnpInstance.AssignDotNetInstance(value);
				value = dnpInstance;
			}
			else
			{
				LpDnpClassInstance dnpInstance = new LpDnpClassInstance();
				dnpInstance.AssignDotNetInstance(value);
				value = dnpInstance;
			}
			return value;
		}

		/// <summary>
		/// Combines the property lookup of InvokeGetProperty with the exchange-type rules of
		/// InvokeGetVariantVariable; the enum test here uses the mapped runtime type of the value.
		/// </summary>
		public object InvokeGetVariantProperty(string name, LpDnpPropertyInstance propertyInstance,
			out LpDnpMap.ExchangeType exchangeType, out string qualifiedReferenceClassName)
		{
			PropertyInfo propertyInfo;
			int indexCount = propertyInstance.IndexCount;
			if (indexCount > 0)
			{
				Type[] indexTypes = new Type[indexCount];
				for (short index = 0; index < indexCount; ++index)
				{
					indexTypes[index] = propertyInstance.Indexes[index].GetType();
				}
				propertyInfo = mClassType.GetProperty(name, indexTypes);
				if (propertyInfo == null)
				{
					propertyInfo = propertyInstance.GetPropertyInfo(mClassType);
				}
			}
			else
			{
				propertyInfo = mClassType.GetProperty(name);
			}
			object value = propertyInfo.GetValue(mClassInstance, propertyInstance.Indexes);
			exchangeType = (value == null) ? LpDnpMap.ExchangeType.EtNull : LpDnpMap.MapTypeToLpType(value.GetType());
			qualifiedReferenceClassName = "";
			if (exchangeType == LpDnpMap.ExchangeType.EtReference)
			{
				Type valueType = value.GetType();
				qualifiedReferenceClassName = valueType.Namespace + "." + LpDnpAssembly.GenerateRdmlClassName(valueType);
				value = null;
			}
			else if (exchangeType == LpDnpMap.ExchangeType.EtEnumeration ||
					  exchangeType == LpDnpMap.ExchangeType.EtEnumerationSet ||
					  exchangeType == LpDnpMap.ExchangeType.EtEnumerationBoolean)
			{
				value = Convert.ChangeType(propertyInfo.GetValue(mClassInstance, propertyInstance.Indexes), typeof(int));        
			}
			else
			{
				value = propertyInfo.GetValue(mClassInstance, propertyInstance.Indexes);
			}
			return value;
		}

		public void InvokeSetProperty(string name, LpDnpPropertyInstance propertyInstance, object value)
		{
			PropertyInfo propertyInfo;
			int indexCount = propertyInstance.IndexCount;
			if (indexCount > 0)
			{
				Type[] indexTypes = new Type[indexCount];
				for (short index = 0; index < indexCount; ++index)
				{
					indexTypes[index] = propertyInstance.Indexes[index].GetType();
				}
				propertyInfo = mClassType.GetProperty(name, indexTypes);
				if (propertyInfo == null)
				{
					propertyInfo = propertyInstance.GetPropertyInfo(mClassType);
				}
			}
			else
			{
				propertyInfo = mClassType.GetProperty(name);
			}
			propertyInfo.SetValue(mClassInstance, value, propertyInstance.Indexes);
		}

		/// <summary>
		/// Stores the object wrapped by dnpInstance, not the wrapper itself.
		/// </summary>
		public void InvokeSetReferenceProperty(string name, LpDnpPropertyInstance propertyInstance, LpDnpClassInstance dnpInstance)
		{
			PropertyInfo propertyInfo;
			int indexCount = propertyInstance.IndexCount;
			if (indexCount > 0)
			{
				Type[] indexTypes = new Type[indexCount];
				for (short index = 0; index < indexCount; ++index)
				{
					indexTypes[index] = propertyInstance.Indexes[index].GetType();
				}
				propertyInfo = mClassType.GetProperty(name, indexTypes);
				if (propertyInfo == null)
				{
					propertyInfo = propertyInstance.GetPropertyInfo(mClassType);
				}
			}
			else
			{
				propertyInfo = mClassType.GetProperty(name);
			}
			propertyInfo.SetValue(mClassInstance, dnpInstance.DotNetRawValue, propertyInstance.Indexes);
		}

		/// <summary>
		/// Builds a delegate of the event's handler type that points to a generic non-public method
		/// on the _event object, then calls the event's add or remove accessor with it. The method
		/// name encodes the signature: EventDelegate, then the parameter count, then R if a value
		/// is returned, then an underscore and one 0 or 1 per parameter when any parameter is
		/// by-ref.
		/// </summary>
		public void ProcessEventHook(LpDnpEventInstance _event, bool adding)
		{
			EventInfo eventInfo = mClassType.GetEvent(_event.Name);
			Type delegateType = eventInfo.EventHandlerType;
			MethodInfo delegateMethodInfo = delegateType.GetMethod("Invoke");
			int parameterCount = delegateMethodInfo.GetParameters().Length;
			Type[] genericTypes;
			// For example, EventHandler(object, EventArgs) gives "EventDelegate2" with type
			// arguments <Object, EventArgs>, and bool(ref int) gives "EventDelegate1R_1" with type
			// arguments <Boolean, Int32>.
			string delegateName = "EventDelegate" + parameterCount.ToString();
			short index = 0;
			if (delegateMethodInfo.ReturnType != typeof(void))
			{
				delegateName += "R";
				// The return type takes slot 0, so the parameter types start at slot 1.
				genericTypes = new Type[parameterCount + 1];
				genericTypes[0] = delegateMethodInfo.ReturnType;
				index++;
			}
			else
			{
				genericTypes = new Type[parameterCount];
			}
			string paramSignature = "";
			bool hasByRefParameter = false;
			foreach (ParameterInfo paramInfo in delegateMethodInfo.GetParameters())
			{
				if (paramInfo.ParameterType.IsByRef)
				{
					// By-ref parameters contribute their element type, because a generic type
					// argument cannot be a by-ref type.
					genericTypes[index] = paramInfo.ParameterType.GetElementType();
					paramSignature += "1";
					hasByRefParameter = true;
				}
				else
				{
					genericTypes[index] = paramInfo.ParameterType;
					paramSignature += "0";
				}
				index++;
			}
			if (hasByRefParameter == true)
			{
				delegateName += "_" + paramSignature;
			}

			MethodInfo methodInfo = _event.GetType().GetMethod(delegateName, BindingFlags.NonPublic | BindingFlags.Instance);
			MethodInfo methodGenericInfo;
			// A void delegate with no parameters maps to a non-generic EventDelegate0.
			if (genericTypes.Length > 0)
			{
				methodGenericInfo = methodInfo.MakeGenericMethod(genericTypes);
			}
			else
			{
				methodGenericInfo = methodInfo;
			}
			// Removal works because a new delegate with the same target and method compares equal
			// to the one that was added.
			Delegate eventDelegate = Delegate.CreateDelegate(delegateType, _event, methodGenericInfo);
			MethodInfo eventHookMethod;
			if (adding == true)
			{
				eventHookMethod = eventInfo.GetAddMethod();
			}
			else
			{
				eventHookMethod = eventInfo.GetRemoveMethod();
			}
			object[] eventParameters = { eventDelegate };
			eventHookMethod.Invoke(mClassInstance, eventParameters);
		}

		/// <summary>
		/// Only two pairings are handled. A Forms control goes into a native parent window, and in
		/// design mode it sits inside a disabled panel, so it shows but takes no input. A WPF
		/// control goes either into an HwndSource child window of the given size or onto a WPF
		/// panel at 0,0. A Forms control in a WPF parent is not placed.
		/// </summary>
		public void RealizeControl(IntPtr pParenthWnd, System.Windows.Controls.Panel pParentPanel,
									bool bDesignMode, ControlType eParentControlType,
									int iX, int iY, int iWidth, int iHeight)
		{
			switch (mControlType)
			{
				case ControlType.Win32:
					switch (eParentControlType)
					{
						case ControlType.Win32:
							if (bDesignMode)
							{
								if (mDesignPanel == null)
								{
									mDesignPanel = new System.Windows.Forms.Panel();
								}
								// The panel, not the control, is reparented, and the control is
								// added as the panel's child; disabling the panel then blocks
								// input to the control.
								LpDnpClassInstance.SetParent(
									mDesignPanel.Handle, pParenthWnd);
								mDesignPanel.Controls.Add((System.Windows.Forms.Control)mClassInstance);
								mDesignPanel.Location = new System.Drawing.Point(0, 0);
								mDesignPanel.Size = ((System.Windows.Forms.Control)mClassInstance).Size;
								mDesignPanel.Enabled = false;
							}
							else
							{

								LpDnpClassInstance.SetParent(
									((System.Windows.Forms.Control)mClassInstance).Handle, pParenthWnd);
							}
							((System.Windows.Forms.Control)mClassInstance).Location = new System.Drawing.Point(0, 0);
							break;
						case ControlType.Wpf:
							break;
						default:
							break;
					}
					break;
				case ControlType.Wpf:
					switch (eParentControlType)
					{
						case ControlType.Win32:
							HwndSourceParameters hwndSourceParams = new HwndSourceParameters("");
							hwndSourceParams.PositionX = 0;
							hwndSourceParams.PositionY = 0;
							hwndSourceParams.Height = iHeight;
							hwndSourceParams.Width = iWidth;
							hwndSourceParams.ParentWindow = pParenthWnd;
							hwndSourceParams.WindowStyle = (int)(WS_CHILD | WS_VISIBLE);
							// The HwndSource is kept so that WindowHandle can return its window;
							// SizeToContent.Manual keeps that window at iWidth by iHeight instead
							// of fitting it to the content.
							m_hWndSource = new HwndSource(hwndSourceParams);
							m_hWndSource.SizeToContent = SizeToContent.Manual;
							m_hWndSource.RootVisual = (System.Windows.Media.Visual)mClassInstance;
							break;
						case ControlType.Wpf:
							Canvas.SetLeft((UIElement)mClassInstance, 0);
							Canvas.SetTop((UIElement)mClassInstance, 0);
							LpWpfControlLayout.SetControlWidth((UIElement)mClassInstance, iWidth);
							LpWpfControlLayout.SetControlHeight((UIElement)mClassInstance, iHeight);
							pParentPanel.Children.Add((UIElement)mClassInstance);
							break;
						default:
							break;
					}
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// A request equal to the last applied size returns at once. Forms controls get Size set by
		/// reflection, and the design panel follows. WPF controls get both the layout-helper values
		/// and Width and Height.
		/// </summary>
		public void ResizeControl(int width, int height)
		{
			if (width == mCurrentSize.Width && height == mCurrentSize.Height)
			{
				return;
			}
            switch (mControlType)
			{
				case ControlType.Win32:
					System.Drawing.Size size = new System.Drawing.Size(width, height);
					mClassType.GetProperty("Size").SetValue(mClassInstance, size, null);
					mCurrentSize.Width = width;
					mCurrentSize.Height = height;
					if (mDesignPanel != null) { mDesignPanel.Size = size; }
					break;
				case ControlType.Wpf:
					LpWpfControlLayout.SetControlWidth((UIElement)mClassInstance, width);
					LpWpfControlLayout.SetControlHeight((UIElement)mClassInstance, height);
					((FrameworkElement)mClassInstance).Width = width;
					((FrameworkElement)mClassInstance).Height = height;
					mCurrentSize.Width = width;
					mCurrentSize.Height = height;
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// For objects that are not Forms controls, this returns false without calling Focus,
		/// because of the short-circuit &amp;&amp;.
		/// </summary>
		public bool GiveFocus()
		{
			return (typeof(System.Windows.Forms.Control).IsInstanceOfType(mClassInstance) &&
					((System.Windows.Forms.Control)(mClassInstance)).Focus());
		}

		/// <summary>
		/// When entering a container, the search starts from null with wrap on, so it lands on the
		/// first tab stop, or the last one when going backwards. Inside the container, it starts
		/// from the active control with wrap off, so it returns false when moving past the last
		/// stop.
		/// </summary>
		public bool FindNextControlByTabStop(bool forward, bool enteringDotNetControl)
		{
			bool found = false;
			if (mControlSubType == ControlSubType.Container)
			{
				if (typeof(System.Windows.Forms.Control).IsInstanceOfType(mClassInstance))
				{
					if (enteringDotNetControl == true)
					{
						found = ((System.Windows.Forms.Control)(mClassInstance)).SelectNextControl(
							null,	//Start control (null = GetActiveControl)
							forward,//forward
							true,	//tabstopOnly
							true,	//nested
							true);	//wrap
					}
					else
					{
						found = ((System.Windows.Forms.Control)(mClassInstance)).SelectNextControl(
							((System.Windows.Forms.ContainerControl)(mClassInstance)).ActiveControl,
							forward,//forward
							true,	//tabstopOnly
							true,	//nested
							false);	//wrap
					}
				}
			}
			else if (enteringDotNetControl == true)
			{
				// A non-container control takes the focus itself as its one tab stop; inside it
				// there is no further stop, so tabbing leaves the control.
				found = ((System.Windows.Forms.Control)(mClassInstance)).Focus();
			}
			return found;
		}

		/// <summary>
		/// Directions U and L move backwards and any other character moves forwards. The search
		/// ignores TabStop, and it wraps only when the active control's parent is a nested
		/// container rather than the outer control, so at the top level it returns false at the
		/// edge. A non-container always returns false.
		/// </summary>
		public bool FindNextControlByArrow(char direction)
		{
			bool found = false;
			if (mControlSubType == ControlSubType.Container)
			{
				bool forward = true;
				if (direction == 'U' || direction == 'L')
				{
					forward = false;
				}
				System.Windows.Forms.Control relativeParent = ((ContainerControl)(mClassInstance)).ActiveControl.Parent;
				bool focus = (relativeParent != (System.Windows.Forms.Control)(mClassInstance));
				found = relativeParent.SelectNextControl(
					 ((System.Windows.Forms.ContainerControl)(mClassInstance)).ActiveControl,
					 forward,	//forward
					 false,		//tabstopOnly
					 true,		//nested
					 focus);	//wrap
			}
			return found;
		}

		/// <summary>
		/// Walks controls in GetNextControl order, starting from the first control when entering or
		/// from the one after the active control otherwise, until one's Text has the mnemonic. A
		/// selectable match is selected and, if it is a Button, clicked. An unselectable match,
		/// such as a label, passes selection to the next control after it, ignoring TabStop.
		/// </summary>
		public bool FindNextControlByMnemonic(char mnemonicCharacter, bool enteringDotNetControl)
		{
			bool found = false;
			System.Windows.Forms.Control parent;
			if (mControlSubType == ControlSubType.Container)
			{
				System.Windows.Forms.Control activeControl = ((System.Windows.Forms.ContainerControl)(mClassInstance)).ActiveControl;
				if (enteringDotNetControl == true)
				{
					parent = ((System.Windows.Forms.Control)(mClassInstance)).GetNextControl(null, true);
				}
				else
				{
					parent = ((System.Windows.Forms.Control)(mClassInstance)).GetNextControl(activeControl, true);
				}
			}
			else
			{
				// handle Button case
				parent = (System.Windows.Forms.Control)(mClassInstance);
			}
			// The loop stops at the first match or when GetNextControl runs out and returns null.
			while (!found && parent != null)
			{
				if (System.Windows.Forms.Control.IsMnemonic(mnemonicCharacter, parent.Text))
				{
					found = true;
					if (parent.CanSelect)
					{
						parent.Select();
						if (typeof(System.Windows.Forms.Button).IsInstanceOfType(parent))
						{
							//&o was actioned on a button, cannot assume that the designer pressed the button too, but have to make 
							//assumption that the button knows that it has received focus and the only way to activate this is 
							//to press the button using a mouse
							((System.Windows.Forms.Button)parent).PerformClick();
						}
					}
					else
					{
						((System.Windows.Forms.Control)(mClassInstance)).SelectNextControl(
							parent,	//activecontrol
							true,	//forward
							false,	//tabstop
							true,	//nested
							false);	//wrap
					}
				}
				else
				{
					parent = ((System.Windows.Forms.Control)(mClassInstance)).GetNextControl(parent, true);
				}
			}
			return found;
		}

		public void ShowMnemonics()
		{
			const int WM_UPDATEUISTATE = 0x128;
			const int UISF_HIDEACCEL = 0x2;
			const int UIS_CLEAR = 0x2;
			// wParam carries the flag in its high word and the action in its low word: (2 << 16) +
			// 2 = 0x20002, which clears the hide-accelerators state so that mnemonic underlines
			// are drawn.
			int showStatus = (UISF_HIDEACCEL << 16) + UIS_CLEAR;
			SendMessage(((System.Windows.Forms.Control)(mClassInstance)).Handle, WM_UPDATEUISTATE, showStatus, 0);
		}
		#endregion
    }
}
