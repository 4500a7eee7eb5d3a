namespace AxLicenseControlLib
{
	using System;
	using System.Runtime.InteropServices;
	using System.ComponentModel;
	using System.Windows.Forms;
	using LicenseControlLib;

	/// <summary>
	/// This class contains the wrapper code around the ActiveX control LicenseModule.LicenseControl
	/// </summary>
	[AxHost.ClsidAttribute("{59c513de-59f2-47e0-aae7-f477dc88555c}")]
	[DesignTimeVisibleAttribute(true)]
	public class AxLicenseActiveXControl : System.Windows.Forms.AxHost
	{
		/// <summary>
		/// Set only by AttachInterfaces; stays null until the control is created or if the cast
		/// there fails. Every member checks it before calling through.
		/// </summary>
		private _DLicenseControl ocx = null;

		/// <summary>
		/// Event sink and its connection cookie live only between CreateSink and DetachSink.
		/// </summary>
		private AxLicenseActiveXControlEventMulticaster eventMulticaster = null;
		private ConnectionPointCookie cookie = null;

 
		/// <summary>
		/// Creates a new instance of AxLicenseActiveXControl class
		/// </summary>
		public AxLicenseActiveXControl() : base("59c513de-59f2-47e0-aae7-f477dc88555c")
		{
		}

 
		/// <summary>
		/// <para>Represents the ActiveX property LicenseModule.LicenseControl.product.</para>
		/// </summary>
		[DispId(120)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual PREDATOR_PRODUCT product
		{
			get 
			{
				if (ocx == null ) 
				{
					// Thrown when the control is not loaded, so a caller gets a clear state error
					// instead of a NullReferenceException on ocx.
					throw new AxHost.InvalidActiveXStateException("product", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.product;
			}
		}


		/// <summary>
		/// <para>Represents the ActiveX property LicenseModule.LicenseControl.Family.</para>
		/// </summary>
		[DispId(121)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual int Family
		{
			get 
			{
				if (ocx == null ) 
				{
					throw new AxHost.InvalidActiveXStateException("Family", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.Family;
			}
		}


		/// <summary>
		/// <para>Represents the ActiveX property LicenseModule.LicenseControl.maxver.</para>
		/// </summary>
		[DispId(122)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual int maxver
		{
			get 
			{
				if (ocx == null ) 
				{
					throw new AxHost.InvalidActiveXStateException("maxver", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.maxver;
			}
		}


		/// <summary>
		/// <para>Represents the ActiveX property LicenseModule.LicenseControl.minver.</para>
		/// </summary>
		[DispId(123)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual int minver
		{
			get 
			{
				if (ocx == null ) 
				{
					throw new AxHost.InvalidActiveXStateException("minver", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.minver;
			}
		}


		/// <summary>
		/// <para>Represents the ActiveX property LicenseModule.LicenseControl.DaysLeft.</para>
		/// </summary>
		[DispId(124)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual int DaysLeft
		{
			get 
			{
				if (ocx == null ) 
				{
					throw new AxHost.InvalidActiveXStateException("DaysLeft", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.DaysLeft;
			}
		}


		/// <summary>
		/// <para>Represents the ActiveX property LicenseModule.LicenseControl.OEMid.</para>
		/// </summary>
		[DispId(125)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual int OEMid
		{
			get 
			{
				if (ocx == null ) 
				{
					throw new AxHost.InvalidActiveXStateException("OEMid", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.OEMid;
			}
		}


		/// <summary>
		/// <para>Represents the ActiveX property LicenseModule.LicenseControl.Status.</para>
		/// </summary>
		[DispId(126)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual PSLICENSE_ERRORCODE Status
		{
			get 
			{
				if (ocx == null ) 
				{
					throw new AxHost.InvalidActiveXStateException("Status", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				// Same error code type that Op and VerifyFileSignature return.
				return ocx.Status;
			}
		}


		/// <summary>
		/// <para>Represents the ActiveX property LicenseModule.LicenseControl.GetUserName.</para>
		/// </summary>
		[DispId(130)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual string GetUserName
		{
			get 
			{
				if (ocx == null ) 
				{
					throw new AxHost.InvalidActiveXStateException("GetUserName", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				// Exposed as a property although the name reads like a method, because the control
				// exposes it as a property with this DispId.
				return ocx.GetUserName;
			}
		}


		/// <summary>
		/// <para>Represents the ActiveX property LicenseModule.LicenseControl.GetCompanyName.</para>
		/// </summary>
		[DispId(131)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual string GetCompanyName
		{
			get 
			{
				if (ocx == null ) 
				{
					throw new AxHost.InvalidActiveXStateException("GetCompanyName", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.GetCompanyName;
			}
		}


		/// <summary>
		/// <para>Represents the ActiveX property LicenseModule.LicenseControl.GetSerialNumber.</para>
		/// </summary>
		[DispId(132)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual string GetSerialNumber
		{
			get 
			{
				if (ocx == null ) 
				{
					throw new AxHost.InvalidActiveXStateException("GetSerialNumber", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.GetSerialNumber;
			}
		}


		/// <summary>
		/// <para>Represents the ActiveX property LicenseModule.LicenseControl.GetProductName.</para>
		/// </summary>
		[DispId(133)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual string GetProductName
		{
			get 
			{
				if (ocx == null ) 
				{
					throw new AxHost.InvalidActiveXStateException("GetProductName", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.GetProductName;
			}
		}


		/// <summary>
		/// <para>Represents the ActiveX property LicenseModule.LicenseControl.GetAppName.</para>
		/// </summary>
		[DispId(134)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual string GetAppName
		{
			get 
			{
				if (ocx == null ) 
				{
					throw new AxHost.InvalidActiveXStateException("GetAppName", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.GetAppName;
			}
		}


		/// <summary>
		/// <para>Represents the ActiveX property LicenseModule.LicenseControl.GetUniqueID.</para>
		/// </summary>
		[DispId(135)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual string GetUniqueID
		{
			get 
			{
				if (ocx == null ) 
				{
					throw new AxHost.InvalidActiveXStateException("GetUniqueID", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.GetUniqueID;
			}
		}


		/// <summary>
		/// <para>Represents the ActiveX property LicenseModule.LicenseControl.GetLicenseTypeName.</para>
		/// </summary>
		[DispId(136)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual string GetLicenseTypeName
		{
			get 
			{
				if (ocx == null ) 
				{
					throw new AxHost.InvalidActiveXStateException("GetLicenseTypeName", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.GetLicenseTypeName;
			}
		}


		/// <summary>
		/// <para>Represents the ActiveX method LicenseModule.LicenseControl.Reserved.</para>
		/// </summary>
		public virtual int Reserved(int param1, int param2)
		{
			if (ocx == null ) 
			{
				throw new AxHost.InvalidActiveXStateException("Reserved", AxHost.ActiveXInvokeKind.MethodInvoke);
			}

			// The result is passed back unchanged; its meaning is defined by the control.
			int retVal = (int)ocx.Reserved(param1, param2);

			return retVal;
		}


		/// <summary>
		/// <para>Represents the ActiveX method LicenseModule.LicenseControl.Op.</para>
		/// </summary>
		public virtual PSLICENSE_ERRORCODE Op(LICENSESIMOPERATION oper, PREDATOR_PRODUCT product, 
			int maxver, int minver)
		{
			if (ocx == null ) 
			{
				throw new AxHost.InvalidActiveXStateException("Op", AxHost.ActiveXInvokeKind.MethodInvoke);
			}

			// Runs the given license operation for a product and version range and returns the
			// control's error code, so callers can test the result or pass it to GetErrorString.
			PSLICENSE_ERRORCODE retVal = (PSLICENSE_ERRORCODE)ocx.Op(oper, product, maxver, minver);

			return retVal;
		}


		/// <summary>
		/// <para>Represents the ActiveX method LicenseModule.LicenseControl.GetOptionBit.</para>
		/// </summary>
		public virtual int GetOptionBit(int index)
		{
			if (ocx == null ) 
			{
				throw new AxHost.InvalidActiveXStateException("GetOptionBit", AxHost.ActiveXInvokeKind.MethodInvoke);
			}

			// Only the control decides what index range is valid and what the returned value
			// means.
			int retVal = (int)ocx.GetOptionBit(index);

			return retVal;
		}


		/// <summary>
		/// <para>Represents the ActiveX method LicenseModule.LicenseControl.VerifyFileSignature.</para>
		/// </summary>
		/// <param name='fname'><para>[in, out] ByRef BSTR* fname</para></param>
		public virtual PSLICENSE_ERRORCODE VerifyFileSignature(ref string fname)
		{
			if (ocx == null ) 
			{
				throw new AxHost.InvalidActiveXStateException("VerifyFileSignature", AxHost.ActiveXInvokeKind.MethodInvoke);
			}

			// fname is passed by reference as a BSTR in/out argument, so the control may change
			// the caller's string.
			PSLICENSE_ERRORCODE retVal = (PSLICENSE_ERRORCODE)ocx.VerifyFileSignature(ref fname);

			return retVal;
		}


		/// <summary>
		/// <para>Represents the ActiveX method LicenseModule.LicenseControl.GetErrorString.</para>
		/// </summary>
		public virtual string GetErrorString(PSLICENSE_ERRORCODE err, LICENSESIMOPERATION op, 
			PREDATOR_PRODUCT product)
		{
			if (ocx == null ) 
			{
				throw new AxHost.InvalidActiveXStateException("GetErrorString", AxHost.ActiveXInvokeKind.MethodInvoke);
			}

			// err, op and product are all passed on so the control can word the message for that
			// operation and product; this is usually called with the result of Op.
			string retVal = (string)ocx.GetErrorString(err, op, product);

			return retVal;
		}


		/// <summary>
		/// Called after the OCX has been initialized. Hooks-up all event handlers from the OCX.
		/// </summary>
		protected override void CreateSink() 
		{
			try 
			{
				// The multicaster is built before the cookie because the connection point needs
				// the sink object to register.
				eventMulticaster = new AxLicenseActiveXControlEventMulticaster(this);
				// The cookie subscribes the multicaster to the control's _DLicenseControlEvents
				// connection point; if that throws, cookie stays null and the control runs without
				// events rather than failing to load.
				cookie = new ConnectionPointCookie(ocx, eventMulticaster, typeof(_DLicenseControlEvents));
			} catch(Exception) 
			{
			}
		}
 
 
		/// <summary>
		/// Called when the OCX is about to be released. Cleans-up.
		/// </summary>
		protected override void DetachSink() 
		{
			try 
			{
				// Disconnect ends the event subscription made in CreateSink. If CreateSink failed,
				// cookie is null and the resulting exception is swallowed here, so teardown goes
				// on.
				cookie.Disconnect();
			} catch(Exception) 
			{
			}
		}
 
 
		/// <summary>
		/// This method is called after the underlying OCX has been initialized. It is
		/// typically called from CreateHandle.
		/// </summary>
		protected override void AttachInterfaces() 
		{
			try 
			{
				// If GetOcx fails or the object does not support _DLicenseControl, the exception
				// is swallowed and ocx stays null, so every member below then throws
				// InvalidActiveXStateException instead of failing here.
				this.ocx = (_DLicenseControl) this.GetOcx();
			} catch(Exception) 
			{
			}
		}
	} 
	/// <summary>
	/// Handles event multicasting for the ActiveX control
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	public class AxLicenseActiveXControlEventMulticaster : _DLicenseControlEvents 
	{
		/// <summary>
		/// Kept so event callbacks can be raised on the owning control.
		/// </summary>
		private AxLicenseActiveXControl parent = null;


		/// <summary>
		/// Creates a new instance of AxLicenseActiveXControlEventMulticaster class
		/// </summary>
		public AxLicenseActiveXControlEventMulticaster(AxLicenseActiveXControl parent)
		{
			this.parent = parent;
		}
	}
}
