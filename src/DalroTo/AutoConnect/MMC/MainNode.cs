using System;
using DalroTo.AutoConnect.MMC.SnapIn;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.FormViews;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.NodeControls;
using DalroTo.AutoConnect.MMC.Data;
using DalroTo.AutoConnect.MMC.SnapIn.Tools;
using Microsoft.ManagementConsole;
using DalroTo.MMC.CoreUI.Tools;
using DalroTo.AutoConnect.MMC.Data.Retriever;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.PropertyPages;
using DalroTo.AutoConnect.MMC.Types;
using DalroTo.MMC.AutoConnect.Data;
using System.Windows.Forms;
using DalroTo.MMC.AutoConnect.Data.Retriever;

namespace DalroTo.AutoConnect.MMC
{
    /// <summary>
    /// The root scope node. It owns the data retriever passed to every child node and picks which
    /// children to show.
    /// </summary>
    public class MainNode : ScopeNode
    {
        public event EventHandler RefreshEvent;

        private DatabaseStructureRetriever dataGetter_;
        private DateTime lastRefresh_;
        private bool bMmcMode;

        public string ActivePropertyPageControlName { get; set; }
        public ChildViewType VisibleChildren { get; set; }

        public IDataEntityRetriever DataGetter
        {
            get { return dataGetter_; }
            // A retriever of any other type is stored as null.
            set { dataGetter_ = value as DatabaseStructureRetriever; }
        }

        public void OverrideCurrentDataInDataGetter(RootEntity replacement)
        {
            dataGetter_.Merge(replacement);
        }

        public void ResetDataInstance()
        {
            dataGetter_.Reset();
        }

        public bool MmcMode
        {
            get
            {
                return bMmcMode;
            }
            protected set
            {
                // Turning console mode off marks the premium licence as present, and this is never
                // undone when the mode is turned on again.
                if (value == false)
                {
                    SnapInGlobals.InstanceFor(this).IsPremiumLicPresent = true;
                }
                bMmcMode = value;
            }
        }

        public SnapInGlobals SnapInGlobals => SnapInGlobals.InstanceFor(this);

        public MainNode(string serverName, Type formViewType, bool hideExpandIcon, bool bUseWmiDataSource)
            : base(hideExpandIcon)
        {
            // Must be set before InitializeDataSource, since the mode affects the shared globals.
            MmcMode = true;
            InitializeDataSource(serverName, bUseWmiDataSource, SnapInGlobals.IsDownwardCompatible);

            DisplayName = $"{Resources.NODECAPTION_AutoConnect}";

            if (ViewDescriptions != null)
            {
                var formViewDescription = new FormViewDescription(formViewType);
                {
                    formViewDescription.ViewType = typeof(MainFormFormView);
                    formViewDescription.DisplayName = DisplayName;
                };

                ViewDescriptions.Add(formViewDescription);
            }

            EnabledStandardVerbs = StandardVerbs.Properties;
        }

        [Obsolete("Use AutoConnectDataModel")]
        protected void InitializeDataSource(string serverName, bool bUseWmiDataSource, bool bIsDownwardCompatible = true)
        {
            Log.Trace("Start", nameof(InitializeDataSource));

            Log.Trace($"Type={GetType().Name}", nameof(InitializeDataSource));

            SnapInGlobals.DataModel = new AutoConnectDataModel(serverName, bUseWmiDataSource, bIsDownwardCompatible);

            SnapInGlobals.ServerName = serverName;
            SnapInGlobals.SnapIn = this.SnapIn;

            // A WMI source counts as writeable by location; either way, table write access narrows
            // it below.
            if (!(SnapInGlobals.DataSource is WmiDataSource))
            {
                SnapInGlobals.IsDatabaseWriteable = !SnapInGlobals.DataSource.LocationType.HasFlag(LocationType.NotConfigured, LocationType.NotAccessible, LocationType.NotWriteable);
            }
            else
            {
                SnapInGlobals.IsDatabaseWriteable = true;
            }

            SnapInGlobals.IsDatabaseWriteable &= SnapInGlobals.DataSource.IsWritable(AccessType.Tables);
            SnapInGlobals.IsConfigurationWriteable = SnapInGlobals.DataSource.IsWritable(AccessType.Settings);

            Log.Info($"IsDatabaseWriteable: {SnapInGlobals.IsDatabaseWriteable}, LocationType: {SnapInGlobals.DataSource.LocationType}", "InitializeDataSource");

            dataGetter_ = new DatabaseStructureRetriever(SnapInGlobals);

            Log.Trace("End", nameof(InitializeDataSource));
        }

        protected virtual void ReinitializeDataSource()
        {
            SnapInGlobals.InvalidateDataSource();
            // Reinitializes with WMI unless the current source is XML, keeping the same kind of
            // source.
            InitializeDataSource(SnapInGlobals.ServerName, !(SnapInGlobals.DataSource is XmlDataSource), SnapInGlobals.IsDownwardCompatible);
        }

        protected override void OnAction(Microsoft.ManagementConsole.Action action, AsyncStatus status)
        {
            // not supported yet
        }

        public MainNode(string serverName) : this(serverName, typeof(MainFormControl), false, true)
        {
            // Starts with all children, then the two optional ones are switched on or off from the
            // current settings.
            VisibleChildren = ChildViewType.All;
            var setup = new DynamicPrinterMatrixSetup(SnapInGlobals);

            if (setup.IsDynamicPrinterMatrixEnabled)
            {
                VisibleChildren |= ChildViewType.DynamicPrinterMatrix;
            }
            else
            {
                VisibleChildren &= ~ChildViewType.DynamicPrinterMatrix;
            }

            if (HighAvailabilityServices.IsEligibleForHighAvailability(SnapInGlobals))
            {
                VisibleChildren |= ChildViewType.HighAvailabilityMapping;
            }
            else
            {
                VisibleChildren &= ~ChildViewType.HighAvailabilityMapping;
            }

            // Called only by this constructor; the other constructor leaves child creation to the
            // derived class.
            InitializeChildren();
        }

        protected virtual void InitializeChildren()
        {
            Log.Trace("Start", nameof(InitializeChildren));

            ChildViewType visibleChildren = VisibleChildren;
            Log.Info($"VisibleChildren={visibleChildren}", nameof(InitializeChildren));

            if ((visibleChildren & ChildViewType.Groups) == ChildViewType.Groups)
            {
                Children.Add(new GroupsNode(EntityDataType.AddressGroups, EntityDataType.TargetGroups, this.dataGetter_) { ImageIndex = 4, SelectedImageIndex = 4 });
            }

            if ((visibleChildren & ChildViewType.DynamicPrinterMatrix) == ChildViewType.DynamicPrinterMatrix)
            {
                this.Children.Add(new SubNode(EntityDataType.DynamicPrinterMatrix, dataGetter_) { ImageIndex = 1, SelectedImageIndex = 1 });
            }

            if ((visibleChildren & ChildViewType.MapAdditionalPrinters) == ChildViewType.MapAdditionalPrinters)
            {
                this.Children.Add(new SubNode(EntityDataType.MapAdditionalPrinters, dataGetter_) { ImageIndex = 2, SelectedImageIndex = 2 });
            }

            if ((visibleChildren & ChildViewType.HighAvailabilityMapping) == ChildViewType.HighAvailabilityMapping)
            {
                Children.Add(new HighAvailNode(dataGetter_) { ImageIndex = 3, SelectedImageIndex = 3 });

            }
#if DEBUG
            Children.Add(new DebugNode(SnapInGlobals.ServerName) { MmcMode = MmcMode });
#endif
            Log.Trace("End", nameof(InitializeChildren));
        }
        public void ReinitializeChildren()
        {
            Log.Trace("Start", nameof(ReinitializeChildren));
            try
            {
                // Child nodes may only be changed on the console thread, so calls from other
                // threads are marshalled there and return.
                if (this.SnapIn.InvokeRequired)
                {
                    Log.Debug("InvokeRequired", nameof(ReinitializeChildren));
                    SnapIn.Invoke(new System.Action(ReinitializeChildren));
                    return;
                }
                this.Children.Clear();
                InitializeChildren();
            }
            finally
            {
                Log.Trace("End", nameof(ReinitializeChildren));
            }
        }

        public void TriggerRefreshEvent()
        {
            OnRefresh(null);
        }

        protected override void OnRefresh(AsyncStatus status)
        {
            Log.Trace("Start", nameof(OnRefresh));
            base.OnRefresh(status);

            if (RefreshEvent != null)
            {
                // prevent negativ performance results
                if ((DateTime.Now - lastRefresh_).TotalMilliseconds > 1500)
                {
                    SnapInGlobals.InvalidateDataSource();
                    RefreshEvent(this, EventArgs.Empty);
                    // The timestamp updates only when listeners actually ran.
                    lastRefresh_ = DateTime.Now;
                }
            }
            Log.Trace("End", nameof(OnRefresh));
        }

        public void ReinitializeDatabase()
        {
            Log.Trace("Start", nameof(ReinitializeDatabase));
            try
            {
                if (this.SnapIn.InvokeRequired)
                {
                    this.SnapIn.Invoke(new System.Action(ReinitializeDatabase));
                    return;
                }

                // Replaces only this node's retriever; children created earlier keep the old
                // instance until they are rebuilt.
                this.dataGetter_ = new DatabaseStructureRetriever(this.SnapInGlobals);
            }
            finally
            {
                Log.Debug("End", nameof(ReinitializeDatabase));
            }
        }

        protected override void OnAddPropertyPages(PropertyPageCollection pp)
        {
            base.OnAddPropertyPages(pp);

            // All tabs share one settings object, so edits on one tab are seen by the others.
            var settings = new AutoConnectSettingsDataSource(SnapInGlobals);

            // tabs
            pp.Add(new GenericPropertyPage(this, new GeneralPropertyPageSetup(settings)));
            pp.Add(new GenericPropertyPage(this, new PrinterCreationPropertyPageSetup(settings)));
            pp.Add(new GenericPropertyPage(this, new DefaultPrinterPropertyPageSetup(settings)));
            pp.Add(new GenericPropertyPage(this, new PrinterNamingPropertyPageSetup(settings)));
            pp.Add(new GenericPropertyPage(this, new HighAvailabilityPropertyPageSetup(settings)));
        }

        public void Invalidate()
        {
            // Reloads only when there are no unsaved changes, so pending edits are not discarded.
            if (!DataGetter.Dirty)
            {
                ReinitializeDataSource();
            }
        }
    }
}
