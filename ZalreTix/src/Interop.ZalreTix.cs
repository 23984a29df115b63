/*
 * Connects .NET delegates to the outgoing IZalreTixectorEvents calls of a COM component. The
 * provider gets the component as a connection point container. On the first handler added, it
 * looks up the connection point. For every add, it creates one sink helper, advises it, and stores
 * the returned cookie and the single handler on it. When the component fires an event, each
 * advised sink forwards it to its handler or returns default out values. Removing a handler
 * unadvises the first matching sink. After the last sink is gone, the connection point is
 * released, and Dispose or the finalizer unadvises whatever sinks remain.
 */
namespace ZalreTix
{
    using System.Runtime.InteropServices;


    /// <summary>
    /// ClassInterfaceType.None stops COM from seeing a generated class interface, so the component
    /// reaches the sink only through IZalreTixectorEvents.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)
    ]
    public sealed class IZalreTixectorEvents_SinkHelper : IZalreTixectorEvents
    {
        #region Methods
        /// <summary>
        /// A sink built by this provider carries at most one non-null delegate. Its other methods
        /// hand back default out values when the component calls them.
        /// </summary>
        public void OnAutoActivateResult(string ActivationKey, int nError)
        {
            // The component calls every advised sink for every event it fires. A sink created for
            // a different event has this field null, so the call does nothing here.
            if (m_OnAutoActivateResultDelegate != null)
            {
                // Both arguments are passed to the handler exactly as the component supplied them.
                // This method has no out values, so nothing flows back to the component.
                m_OnAutoActivateResultDelegate(ActivationKey, nError);
            }
        }
        /// <summary>
        /// Receives the customer name and a flag, and returns eight out values to the component in
        /// the fixed order of the interface signature.
        /// </summary>
        public void OnPrepareAutoActivate(string szCustomerName, bool NoCopyProtection, out string szFirstActivationKey, out short nPerLicense, out bool PackageExists, out bool ProductExists, out string UnlockCode, out short LicenseTimes, out string szLicFileDownloadURL, out string szExeFileDownloadURL)
        {
            // C# requires every out parameter to be assigned before return. Assigning defaults
            // first (null strings, zero shorts, false flags) covers the path where no handler is
            // attached.
            szFirstActivationKey = null; nPerLicense = 0; PackageExists = false; ProductExists = false; UnlockCode = null; LicenseTimes = 0; szLicFileDownloadURL = null; szExeFileDownloadURL = null;
            if (m_OnPrepareAutoActivateDelegate != null)
            {
                // The handler must assign all eight out values. With no handler attached, the
                // defaults set above go back to the component.
                m_OnPrepareAutoActivateDelegate(szCustomerName, NoCopyProtection, out szFirstActivationKey, out nPerLicense, out PackageExists, out ProductExists, out UnlockCode, out LicenseTimes, out szLicFileDownloadURL, out szExeFileDownloadURL);
            }
        }
        /// <summary>
        /// The single out flag is the handler's answer to the component.
        /// </summary>
        public void OnAttemptCheckInCopyProtection(out bool pbCancel)
        {
            // Assigned before the handler check so the method satisfies the out rule even when no
            // delegate is present.
            pbCancel = false;
            if (m_OnAttemptCheckInCopyProtectionDelegate != null)
            {
                // The handler must assign pbCancel. Without a handler, it is returned as false.
                m_OnAttemptCheckInCopyProtectionDelegate(out pbCancel);
            }
        }
        /// <summary>
        /// Same shape as the check-in callback: one out flag, which is false unless a handler sets
        /// it.
        /// </summary>
        public void OnAttemptDeactivate(out bool pbCancel)
        {
            pbCancel = false;
            // Only a sink added through add_OnAttemptDeactivate has this field set.
            if (m_OnAttemptDeactivateDelegate != null)
            {
                m_OnAttemptDeactivateDelegate(out pbCancel);
            }
        }
        /// <summary>
        /// Takes a key string and returns one string to the component through pVal.
        /// </summary>
        public void OnAttemptRecover(string LicenseKey, out string pVal)
        {
            pVal = null;
            if (m_OnAttemptRecoverDelegate != null)
            {
                // The handler must assign pVal. Without a handler, it is returned as null.
                m_OnAttemptRecoverDelegate(LicenseKey, out pVal);
            }
        }
        /// <summary>
        /// Same pattern as OnAttemptRecover: the key goes in and the handler's string comes back,
        /// or null without a handler.
        /// </summary>
        public void OnAttemptReleaseCP(string LicenseKey, out string pVal)
        {
            pVal = null;
            // A handler that throws lets the exception leave this method before the component gets
            // pVal.
            if (m_OnAttemptReleaseCPDelegate != null)
            {
                m_OnAttemptReleaseCPDelegate(LicenseKey, out pVal);
            }
        }
        /// <summary>
        /// Follows the same key-in, string-out pattern as the two callbacks above.
        /// </summary>
        public void OnMissingLicenseFile(string LicenseKey, out string pVal)
        {
            pVal = null;
            if (m_OnMissingLicenseFileDelegate != null)
            {
                // The handler's assignment to pVal replaces the null set just before.
                m_OnMissingLicenseFileDelegate(LicenseKey, out pVal);
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Each field holds the handler for one event. They are public so the provider can set the
        /// matching one after Advise and compare it when a handler is removed.
        /// </summary>
        public IZalreTixectorEvents_OnAutoActivateResultEventHandler m_OnAutoActivateResultDelegate;
        public IZalreTixectorEvents_OnPrepareAutoActivateEventHandler m_OnPrepareAutoActivateDelegate;
        public IZalreTixectorEvents_OnAttemptCheckInCopyProtectionEventHandler m_OnAttemptCheckInCopyProtectionDelegate;
        public IZalreTixectorEvents_OnAttemptDeactivateEventHandler m_OnAttemptDeactivateDelegate;
        public IZalreTixectorEvents_OnAttemptRecoverEventHandler m_OnAttemptRecoverDelegate;
        public IZalreTixectorEvents_OnAttemptReleaseCPEventHandler m_OnAttemptReleaseCPDelegate;
        public IZalreTixectorEvents_OnMissingLicenseFileEventHandler m_OnMissingLicenseFileDelegate;
        #endregion

        /// <summary>
        /// Internal, so only code in this assembly, such as the provider's add methods, creates
        /// sinks. The assignments below give the same values the fields would get by default.
        /// </summary>
        internal IZalreTixectorEvents_SinkHelper()
        {
            m_dwCookie = 0;
            m_OnAutoActivateResultDelegate = null;
            m_OnPrepareAutoActivateDelegate = null;
            m_OnAttemptCheckInCopyProtectionDelegate = null;
            m_OnAttemptDeactivateDelegate = null;
            m_OnAttemptRecoverDelegate = null;
            m_OnAttemptReleaseCPDelegate = null;
            m_OnMissingLicenseFileDelegate = null;
        }
        /// <summary>
        /// Cookie returned by Advise for this sink. Unadvise needs it to disconnect exactly this
        /// sink, and it stays zero until Advise returns.
        /// </summary>
        public int m_dwCookie;
    }

    internal sealed partial class IZalreTixectorEvents_EventProvider : IZalreTixectorEvents_Event, System.IDisposable
    {
        #region Methods
        /// <summary>
        /// Runs only from an add method, under the lock, while m_ConnectionPoint is null. That
        /// happens on the first add and again after the last removal released the connection point.
        /// Each run starts a fresh empty sink list.
        /// </summary>
        private void Init()
        {
            System.Runtime.InteropServices.UCOMIConnectionPoint tempConnectionPoint = null;
            // IID of the outgoing event interface. FindConnectionPoint uses it to pick which of
            // the component's connection points to return.
            System.Guid tmpGuid = new System.Guid(0x842dc6ca, 0x1d0d, 0x46b0, 0xa4, 0xd5, 0xcf, 0x53, 0x28, 0x2f, 0xc9, 0xc6);
            // If the container has no connection point for that IID, the call fails. In that case
            // m_ConnectionPoint and the list stay unset.
            m_ConnectionPointContainer.FindConnectionPoint(ref tmpGuid,out tempConnectionPoint);
            m_ConnectionPoint = (System.Runtime.InteropServices.UCOMIConnectionPoint)tempConnectionPoint;
            m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        #endregion


        #region Constructor/Destructor/Dispose
        /// <summary>
        /// Only stores the cast container. No connection point is looked up and nothing is advised
        /// until the first handler is added. The cast throws InvalidCastException if param0 does
        /// not expose the container interface.
        /// </summary>
        public IZalreTixectorEvents_EventProvider(object param0)
        {
            m_ConnectionPointContainer = (System.Runtime.InteropServices.UCOMIConnectionPointContainer)param0;
        }
        /// <summary>
        /// Reached only when Dispose was not called, because Dispose suppresses finalization.
        /// </summary>
        ~IZalreTixectorEvents_EventProvider()
        {
            // Runs the same disconnect steps as Dispose, here on the finalizer thread.
            Cleanup();
        }
        public void Dispose()
        {
            // SuppressFinalize after the explicit cleanup stops the runtime from running the
            // destructor as well.
            Cleanup();
            System.GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Disconnects every sink still advised and releases the connection point.
        /// </summary>
        private void Cleanup()
        {
            // Takes the same instance lock as every add and remove, so cleanup cannot interleave
            // with advising or unadvising.
            System.Threading.Monitor.Enter(this);
            try
            {
                // Null here means no handler was ever added, all were removed, or cleanup already
                // ran. A second Dispose therefore does nothing.
                if (m_ConnectionPoint != null)
                {
                    // The list holds sinks for all seven events together, so one pass disconnects
                    // every remaining handler whatever its event.
                    int nCount = m_aEventSinkHelpers.Count;
                    for (int i = 0; i<nCount; i++)
                    {
                        IZalreTixectorEvents_SinkHelper tmpSink =
                                             (IZalreTixectorEvents_SinkHelper) m_aEventSinkHelpers[i];
                        // Each sink is disconnected by its own cookie. Sinks are not removed from
                        // the list one by one because the whole list is dropped below.
                        m_ConnectionPoint.Unadvise(tmpSink.m_dwCookie);
                    }
                    // Drops the runtime wrapper's reference to the connection point now, rather
                    // than whenever garbage collection gets to it.
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    // Nulling both fields marks the provider as disconnected, so a later add would
                    // run Init again.
                    m_aEventSinkHelpers = null;
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        #endregion

        //--------------------------------------------------------------------
        // Provider implementation for IZalreTixectorEvents_EventProvider
        #region Events
        public void add_OnAutoActivateResult(IZalreTixectorEvents_OnAutoActivateResultEventHandler eventHandler)
        {
            // Locks on the provider instance. Adds, removes and cleanup for all events share this
            // lock, so the list and the connection point are updated one caller at a time.
            System.Threading.Monitor.Enter(this);
            try
            {
                // Null both before the first add and after the last removal, so the lookup is
                // repeated whenever the provider becomes connected again.
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                // Each added handler gets its own sink and its own connection, even when the same
                // handler is added twice.
                IZalreTixectorEvents_SinkHelper tmpSink = new IZalreTixectorEvents_SinkHelper();
                int tmpCookie =0;
                // The component receives the sink and returns a cookie. The delegate is set only
                // after Advise returns, so an event fired in between finds a null field and does
                // nothing.
                m_ConnectionPoint.Advise(tmpSink,out tmpCookie);
                tmpSink.m_dwCookie = tmpCookie;
                tmpSink.m_OnAutoActivateResultDelegate = eventHandler;
                // Remove and Cleanup find sinks only through this list. A sink advised but not
                // listed could not be unadvised by them.
                m_aEventSinkHelpers.Add(tmpSink);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Undoes one earlier add of an equal handler.
        /// </summary>
        public void remove_OnAutoActivateResult(IZalreTixectorEvents_OnAutoActivateResultEventHandler eventHandler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                 int nCount = m_aEventSinkHelpers.Count;
                 for (int i = 0; i<nCount; i++)
                 {
                     IZalreTixectorEvents_SinkHelper tmpSink =
                                          (IZalreTixectorEvents_SinkHelper) m_aEventSinkHelpers[i];
                     // Delegate Equals compares target and method, so a new delegate built for the
                     // same method on the same object matches the stored one.
                     if ((tmpSink.m_OnAutoActivateResultDelegate != null) &&
                          (tmpSink.m_OnAutoActivateResultDelegate.Equals(eventHandler)))
                     {
                         // RemoveAt shifts later entries down. That is harmless here because the
                         // loop breaks right after handling the match.
                         m_aEventSinkHelpers.RemoveAt(i);
                         m_ConnectionPoint.Unadvise(tmpSink.m_dwCookie);
                            // nCount was taken before RemoveAt, so a value of 1 means the list is
                            // now empty. With sinks for three handlers, nCount is 3 and the
                            // connection point stays. The count covers all events, so the
                            // connection stays while any event has a handler.
                            if (nCount==1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            // Only the first matching sink is removed. A handler added twice needs
                            // two removes, and a handler never added leaves everything unchanged.
                            break;
                     }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Same steps as add_OnAutoActivateResult. Only the delegate field set on the new sink
        /// differs.
        /// </summary>
        public void add_OnPrepareAutoActivate(IZalreTixectorEvents_OnPrepareAutoActivateEventHandler eventHandler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                IZalreTixectorEvents_SinkHelper tmpSink = new IZalreTixectorEvents_SinkHelper();
                int tmpCookie =0;
                m_ConnectionPoint.Advise(tmpSink,out tmpCookie);
                tmpSink.m_dwCookie = tmpCookie;
                // The handler stored here is the one that must assign all eight out values when
                // the component calls back.
                tmpSink.m_OnPrepareAutoActivateDelegate = eventHandler;
                m_aEventSinkHelpers.Add(tmpSink);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Same search, unadvise and release-on-last steps as remove_OnAutoActivateResult, matched
        /// against the prepare field.
        /// </summary>
        public void remove_OnPrepareAutoActivate(IZalreTixectorEvents_OnPrepareAutoActivateEventHandler eventHandler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                 int nCount = m_aEventSinkHelpers.Count;
                 for (int i = 0; i<nCount; i++)
                 {
                     IZalreTixectorEvents_SinkHelper tmpSink =
                                          (IZalreTixectorEvents_SinkHelper) m_aEventSinkHelpers[i];
                     if ((tmpSink.m_OnPrepareAutoActivateDelegate != null) &&
                          (tmpSink.m_OnPrepareAutoActivateDelegate.Equals(eventHandler)))
                     {
                         m_aEventSinkHelpers.RemoveAt(i);
                         m_ConnectionPoint.Unadvise(tmpSink.m_dwCookie);
                            if (nCount==1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                     }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Advises a new sink whose only handler answers the check-in callback's out flag.
        /// </summary>
        public void add_OnAttemptCheckInCopyProtection(IZalreTixectorEvents_OnAttemptCheckInCopyProtectionEventHandler eventHandler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                IZalreTixectorEvents_SinkHelper tmpSink = new IZalreTixectorEvents_SinkHelper();
                int tmpCookie =0;
                m_ConnectionPoint.Advise(tmpSink,out tmpCookie);
                tmpSink.m_dwCookie = tmpCookie;
                tmpSink.m_OnAttemptCheckInCopyProtectionDelegate = eventHandler;
                m_aEventSinkHelpers.Add(tmpSink);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Removes the first sink whose check-in field equals the handler.
        /// </summary>
        public void remove_OnAttemptCheckInCopyProtection(IZalreTixectorEvents_OnAttemptCheckInCopyProtectionEventHandler eventHandler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                 int nCount = m_aEventSinkHelpers.Count;
                 for (int i = 0; i<nCount; i++)
                 {
                     IZalreTixectorEvents_SinkHelper tmpSink =
                                          (IZalreTixectorEvents_SinkHelper) m_aEventSinkHelpers[i];
                     if ((tmpSink.m_OnAttemptCheckInCopyProtectionDelegate != null) &&
                          (tmpSink.m_OnAttemptCheckInCopyProtectionDelegate.Equals(eventHandler)))
                     {
                         m_aEventSinkHelpers.RemoveAt(i);
                         m_ConnectionPoint.Unadvise(tmpSink.m_dwCookie);
                            if (nCount==1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                     }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Advises a new sink for the deactivate callback, following the add steps above.
        /// </summary>
        public void add_OnAttemptDeactivate(IZalreTixectorEvents_OnAttemptDeactivateEventHandler eventHandler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                IZalreTixectorEvents_SinkHelper tmpSink = new IZalreTixectorEvents_SinkHelper();
                int tmpCookie =0;
                m_ConnectionPoint.Advise(tmpSink,out tmpCookie);
                tmpSink.m_dwCookie = tmpCookie;
                tmpSink.m_OnAttemptDeactivateDelegate = eventHandler;
                m_aEventSinkHelpers.Add(tmpSink);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Removes the first sink whose deactivate field equals the handler.
        /// </summary>
        public void remove_OnAttemptDeactivate(IZalreTixectorEvents_OnAttemptDeactivateEventHandler eventHandler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                 int nCount = m_aEventSinkHelpers.Count;
                 for (int i = 0; i<nCount; i++)
                 {
                     IZalreTixectorEvents_SinkHelper tmpSink =
                                          (IZalreTixectorEvents_SinkHelper) m_aEventSinkHelpers[i];
                     if ((tmpSink.m_OnAttemptDeactivateDelegate != null) &&
                          (tmpSink.m_OnAttemptDeactivateDelegate.Equals(eventHandler)))
                     {
                         m_aEventSinkHelpers.RemoveAt(i);
                         m_ConnectionPoint.Unadvise(tmpSink.m_dwCookie);
                            // As in the other removes, the connection point is released only when
                            // this was the provider's last sink of any event.
                            if (nCount==1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                     }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Advises a new sink for the recover callback, following the add steps above.
        /// </summary>
        public void add_OnAttemptRecover(IZalreTixectorEvents_OnAttemptRecoverEventHandler eventHandler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                IZalreTixectorEvents_SinkHelper tmpSink = new IZalreTixectorEvents_SinkHelper();
                int tmpCookie =0;
                m_ConnectionPoint.Advise(tmpSink,out tmpCookie);
                tmpSink.m_dwCookie = tmpCookie;
                tmpSink.m_OnAttemptRecoverDelegate = eventHandler;
                m_aEventSinkHelpers.Add(tmpSink);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Removes the first sink whose recover field equals the handler.
        /// </summary>
        public void remove_OnAttemptRecover(IZalreTixectorEvents_OnAttemptRecoverEventHandler eventHandler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                 int nCount = m_aEventSinkHelpers.Count;
                 for (int i = 0; i<nCount; i++)
                 {
                     IZalreTixectorEvents_SinkHelper tmpSink =
                                          (IZalreTixectorEvents_SinkHelper) m_aEventSinkHelpers[i];
                     if ((tmpSink.m_OnAttemptRecoverDelegate != null) &&
                          (tmpSink.m_OnAttemptRecoverDelegate.Equals(eventHandler)))
                     {
                         m_aEventSinkHelpers.RemoveAt(i);
                         m_ConnectionPoint.Unadvise(tmpSink.m_dwCookie);
                            if (nCount==1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                     }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Advises a new sink for the release callback, following the add steps above.
        /// </summary>
        public void add_OnAttemptReleaseCP(IZalreTixectorEvents_OnAttemptReleaseCPEventHandler eventHandler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                IZalreTixectorEvents_SinkHelper tmpSink = new IZalreTixectorEvents_SinkHelper();
                int tmpCookie =0;
                m_ConnectionPoint.Advise(tmpSink,out tmpCookie);
                tmpSink.m_dwCookie = tmpCookie;
                tmpSink.m_OnAttemptReleaseCPDelegate = eventHandler;
                m_aEventSinkHelpers.Add(tmpSink);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Removes the first sink whose release field equals the handler.
        /// </summary>
        public void remove_OnAttemptReleaseCP(IZalreTixectorEvents_OnAttemptReleaseCPEventHandler eventHandler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                 int nCount = m_aEventSinkHelpers.Count;
                 for (int i = 0; i<nCount; i++)
                 {
                     IZalreTixectorEvents_SinkHelper tmpSink =
                                          (IZalreTixectorEvents_SinkHelper) m_aEventSinkHelpers[i];
                     if ((tmpSink.m_OnAttemptReleaseCPDelegate != null) &&
                          (tmpSink.m_OnAttemptReleaseCPDelegate.Equals(eventHandler)))
                     {
                         m_aEventSinkHelpers.RemoveAt(i);
                         m_ConnectionPoint.Unadvise(tmpSink.m_dwCookie);
                            if (nCount==1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                     }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Advises a new sink for the missing-file callback, following the add steps above.
        /// </summary>
        public void add_OnMissingLicenseFile(IZalreTixectorEvents_OnMissingLicenseFileEventHandler eventHandler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                IZalreTixectorEvents_SinkHelper tmpSink = new IZalreTixectorEvents_SinkHelper();
                int tmpCookie =0;
                m_ConnectionPoint.Advise(tmpSink,out tmpCookie);
                tmpSink.m_dwCookie = tmpCookie;
                tmpSink.m_OnMissingLicenseFileDelegate = eventHandler;
                m_aEventSinkHelpers.Add(tmpSink);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Removes the first sink whose missing-file field equals the handler. Once it is gone and
        /// no other sinks remain, the connection point is released.
        /// </summary>
        public void remove_OnMissingLicenseFile(IZalreTixectorEvents_OnMissingLicenseFileEventHandler eventHandler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                 int nCount = m_aEventSinkHelpers.Count;
                 for (int i = 0; i<nCount; i++)
                 {
                     IZalreTixectorEvents_SinkHelper tmpSink =
                                          (IZalreTixectorEvents_SinkHelper) m_aEventSinkHelpers[i];
                     if ((tmpSink.m_OnMissingLicenseFileDelegate != null) &&
                          (tmpSink.m_OnMissingLicenseFileDelegate.Equals(eventHandler)))
                     {
                         m_aEventSinkHelpers.RemoveAt(i);
                         m_ConnectionPoint.Unadvise(tmpSink.m_dwCookie);
                            if (nCount==1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                     }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// These explicit interface events route += and -= on IZalreTixectorEvents_Event to the
        /// locked add_ and remove_ methods above.
        /// </summary>
        event IZalreTixectorEvents_OnAutoActivateResultEventHandler IZalreTixectorEvents_Event.OnAutoActivateResult
        {
            add { add_OnAutoActivateResult(value); }
            remove { remove_OnAutoActivateResult(value); }
        }
        event IZalreTixectorEvents_OnPrepareAutoActivateEventHandler IZalreTixectorEvents_Event.OnPrepareAutoActivate
        {
            add { add_OnPrepareAutoActivate(value); }
            remove { remove_OnPrepareAutoActivate(value); }
        }
        event IZalreTixectorEvents_OnAttemptCheckInCopyProtectionEventHandler IZalreTixectorEvents_Event.OnAttemptCheckInCopyProtection
        {
            add { add_OnAttemptCheckInCopyProtection(value); }
            remove { remove_OnAttemptCheckInCopyProtection(value); }
        }
        event IZalreTixectorEvents_OnAttemptDeactivateEventHandler IZalreTixectorEvents_Event.OnAttemptDeactivate
        {
            add { add_OnAttemptDeactivate(value); }
            remove { remove_OnAttemptDeactivate(value); }
        }
        event IZalreTixectorEvents_OnAttemptRecoverEventHandler IZalreTixectorEvents_Event.OnAttemptRecover
        {
            add { add_OnAttemptRecover(value); }
            remove { remove_OnAttemptRecover(value); }
        }
        event IZalreTixectorEvents_OnAttemptReleaseCPEventHandler IZalreTixectorEvents_Event.OnAttemptReleaseCP
        {
            add { add_OnAttemptReleaseCP(value); }
            remove { remove_OnAttemptReleaseCP(value); }
        }
        event IZalreTixectorEvents_OnMissingLicenseFileEventHandler IZalreTixectorEvents_Event.OnMissingLicenseFile
        {
            add { add_OnMissingLicenseFile(value); }
            remove { remove_OnMissingLicenseFile(value); }
        }
        #endregion


        #region Variables
        /// <summary>
        /// The component object given to the constructor. Init uses it to find the connection
        /// point.
        /// </summary>
        private System.Runtime.InteropServices.UCOMIConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Sinks currently advised, for all events together. It is null until the first add and
        /// again after the last removal or cleanup.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// The connection point sinks are advised on. Null means disconnected, and add methods
        /// check it to decide whether to run Init.
        /// </summary>
        private System.Runtime.InteropServices.UCOMIConnectionPoint m_ConnectionPoint;
        #endregion
    }

    /// <summary>
    /// The Guid attribute gives the enum a fixed identity when it is exported to COM.
    /// </summary>
    [Guid("748202C6-C394-4C0C-ADC8-1450B87490EA")
    ]
    public enum CPDEBUGFLAGS
    {
        /// <summary>
        /// The values are bit flags in three pairs. Each detail value contains its coarse bit, so
        /// 0x03 is 0x01 plus 0x02.
        /// </summary>
        DBG_ODS_COARSE = 0x00000001,
        DBG_ODS_DETAIL = 0x00000003,
        DBG_LOG_COARSE = 0x00000004,
        /// <summary>
        /// 0x0C is 0x04 plus 0x08, so the detail level includes the coarse one.
        /// </summary>
        DBG_LOG_DETAIL = 0x0000000C,
        DBG_DLG_COARSE = 0x00000010,
        /// <summary>
        /// 0x30 is 0x10 plus 0x20, so the detail level includes the coarse one.
        /// </summary>
        DBG_DLG_DETAIL = 0x00000030,
        /// <summary>
        /// 0x15 is the three coarse bits ORed together: 0x01, 0x04 and 0x10.
        /// </summary>
        DBG_ALL_COARSE = 0x00000015,
        /// <summary>
        /// 0x3F is the three detail values ORed together: 0x03, 0x0C and 0x30.
        /// </summary>
        DBG_ALL_DETAIL = 0x0000003F,
        /// <summary>
        /// Uses bit 0x200, which none of the other values contain, so it can be ORed with any of
        /// them.
        /// </summary>
        DBG_SUPPRESS_WARNING_DLG = 0x00000200,
    }
}
