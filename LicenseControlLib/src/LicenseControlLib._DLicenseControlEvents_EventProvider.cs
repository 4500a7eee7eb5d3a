/*
 * Connects a managed event provider to a COM object's connection point. The constructor stores the
 * object as an IConnectionPointContainer. Init then looks up the connection point and creates the
 * sink-helper list. Finalize, also reached through Dispose, unadvises each helper and releases the
 * point.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.CompilerServices;
using System.Collections;

namespace LicenseControlLib
{
    internal sealed partial class _DLicenseControlEvents_EventProvider : _DLicenseControlEvents_Event, IDisposable
    {
        private IConnectionPointContainer m_ConnectionPointContainer;
        private ArrayList m_aEventSinkHelpers;
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

        private void Init()
        {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint connectionPoint = null;
            Guid id = new Guid(new byte[] { 0x85, 0xc3, 0x1e, 0x33, 0xa8, 0x8f, 0x24, 0x4b, 0x9e, 0x48, 0x95, 0x11, 0x88, 0x15, 0xb3, 0x5f });
            // Init needs m_ConnectionPointContainer, which the constructor sets; the point is
            // found by the id built from the bytes above.
            this.m_ConnectionPointContainer.FindConnectionPoint(ref id, out connectionPoint);
            this.m_ConnectionPoint = (System.Runtime.InteropServices.ComTypes.IConnectionPoint)connectionPoint;
            // This is the list that Finalize walks to unadvise each helper by its cookie.
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }

        public _DLicenseControlEvents_EventProvider(object container)
        {
            // The cast throws InvalidCastException if the object does not implement
            // IConnectionPointContainer.
            m_ConnectionPointContainer = (IConnectionPointContainer)container;
        }

        public void Dispose()
        {
            // Dispose runs the Finalize cleanup itself, then stops the runtime finalizer from
            // running for this object.
            this.Finalize();
            System.GC.SuppressFinalize(this);
        }
    }
}
