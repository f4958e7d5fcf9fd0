/*
 * Caches the root data entity read from the snap-in's data model and writes it back. The Instance
 * getter rebuilds the cache when it is missing or when Reset has cleared Initialized. On a rebuild
 * the existing object is kept and overwritten with the fresh root, so references handed out
 * earlier remain the same object. Merge folds edits into the cache and marks it dirty, and Publish
 * maps it back into the data model and clears the flag. Read and write failures are logged and
 * reported through a dialog invoked on the snap-in, not rethrown.
 */
using DalroTo.AutoConnect.MMC.Data;
using DalroTo.AutoConnect.MMC.Data.Tools;
using DalroTo.MMC.AutoConnect.Data.Retriever;
using DalroTo.MMC.AutoConnect.Data.Tools;
using DalroTo.MMC.CoreUI.Tools;
using System;
using System.Linq;
using System.Windows.Forms;
using Microsoft.ManagementConsole.Advanced;

namespace DalroTo.AutoConnect.MMC
{
	class DatabaseStructureRetriever : IDataEntityRetriever
	{

		/// <summary>
		/// Null until the first successful load; after that it is updated in place rather than
		/// replaced.
		/// </summary>
		private RootEntity instance_;
		private SnapInGlobals snapinGlobals_;
		private bool dirty_;

		public DatabaseStructureRetriever(SnapInGlobals globals)
		{
			snapinGlobals_ = globals;
			Initialized = false;
			// Writes the shared flag directly, because dirty_ already starts out false and the
			// Dirty setter is not used here.
			snapinGlobals_.IsSnapInInDirtyState = false;
		}

		/// <summary>
		/// False makes the next Instance read reload from the data source; Reset sets it to false
		/// and only a successful load sets it to true.
		/// </summary>
		private bool Initialized { get; set; }


		public RootEntity Instance
		{
			get
			{
				lock(this)
				{
					if (instance_ == null || !Initialized)
					{
						try
						{
							// The data source is invalidated first, then its data model is mapped
							// into a new RootEntity.
							snapinGlobals_.InvalidateDataSource();
							RootEntity root = DataModelMapper.ToEntity<RootEntity>(snapinGlobals_.DataModel.Value);

							if (instance_ != null)
							{
								instance_.DeepOverwriteWith(root, true, false);
							}
							else
							{
								instance_ = root;
							}
							
							// Runs before the cache is marked clean and initialized; if anything
							// up to here throws, Initialized stays false and the next read tries
							// again.
							PrepareDataForUsage(instance_);
							Dirty = false;
							Initialized = true;
						}
						catch (Exception ex)
						{
							Log.Err(ex, "could not retrieve data from source:");
							if (ex is DllNotFoundException)
							{
								// special case: the accessor library is missing
								snapinGlobals_.SnapIn.Invoke(new Action(HandleDataSourceAccessorErrorState));
							}
							else
							{
								snapinGlobals_.SnapIn.Invoke(new Action(HandleDataSourceErrorState));
							}
						}
					}
					// Returns whatever instance_ holds, which is null if no load has succeeded
					// yet.
					return instance_;
				}
			}
		}

		public void Publish()
		{
			try
			{
				// remove empty address ranges before publishing
				for (int i = Instance.AddressRangeList.Count-1; i >= 0; i--)
				{
					// The loop runs from the last index down so that RemoveAt does not shift
					// entries still to be checked; each Instance access goes through the locking
					// getter.
					if (Instance.AddressRangeList[i] == null || Instance.AddressRangeList[i].Name == null)
					{
						Instance.AddressRangeList.RemoveAt(i);
					}
				}

				// publish changes
				snapinGlobals_.DataModel.Value = DataModelMapper.ToModel(Instance);
				// Reached only when mapping and assignment succeed, so a failed publish leaves
				// Dirty as it was, for example still true after a Merge.
				Dirty = false;
			}
			catch (Exception ex)
			{
				Log.Err(ex, "could not write data from source:");
				if (ex is DllNotFoundException)
				{
					// special case: the accessor library is missing
					snapinGlobals_.SnapIn.Invoke(new Action(HandleDataSourceAccessorErrorState));
				}
				else
				{
					snapinGlobals_.SnapIn.Invoke(new Action(HandleDataSourceErrorState));
				}
			}
		}

		/// <summary>
		/// Ensures each filter list has exactly one entry. A null list gives null != 1, which is
		/// true, so it is replaced just as a list with 0 or 2 entries would be: by a new one-entry
		/// list with a generated Id, and the old entries are discarded.
		/// </summary>
		private void PrepareDataForUsage(RootEntity root)
		{
			if (root == null)
			{
				return;
			}

			// make sure exactly one dpm and one map filter exist - else create them
			if (root.FilterDpmList?.Count != 1)
			{
				root.FilterDpmList = new System.Collections.Generic.List<FilterDynamicPrinterMatrix>()
					{
						new FilterDynamicPrinterMatrix
						{
							Id = DataEntityReferences.GenerateIdentifier(),
						}
					};
			}

			if (root.FilterMapList?.Count != 1)
			{
				root.FilterMapList = new System.Collections.Generic.List<FilterMapAdditionalPrinters>()
					{
						new FilterMapAdditionalPrinters
						{
							Id = DataEntityReferences.GenerateIdentifier(),
						}
					};
			}

			// Covers a single entry that was kept but has no identifier; that entry is passed to
			// DataEntityReferences.GenerateIdentifier.
			if (string.IsNullOrEmpty(DataEntityReferences.GetIdentifier(root.FilterDpmList.First())))
			{
				DataEntityReferences.GenerateIdentifier(root.FilterDpmList.First());
			}
			if (string.IsNullOrEmpty(DataEntityReferences.GetIdentifier(root.FilterMapList.First())))
			{
				DataEntityReferences.GenerateIdentifier(root.FilterMapList.First());
			}
		}
		/// <summary>
		/// Called when the accessor library is missing. Only XML or mixed data sources get a
		/// dialog, which names the configuration file path; other source types show nothing.
		/// </summary>
		private void HandleDataSourceAccessorErrorState()
		{
			string text = string.Empty;
			if (snapinGlobals_.DataSource is XmlDataSource || snapinGlobals_.DataSource is MixedDataSource)
			{
				text = string.Format(Resources.MESSAGE_MissingFundamentalLibrary, AutoConnectSettingsTools.GetAutoConnectConfigurationFilePath(snapinGlobals_.DataSource));
				
				snapinGlobals_.SnapIn?.Console.ShowDialog(
					new MessageBoxParameters
					{
						Caption = Resources.MESSAGE_Caption_Error,
						Text = text,
						Icon = MessageBoxIcon.Error,
						Buttons = MessageBoxButtons.OK
					}
				);

			}
		}
		/// <summary>
		/// Picks the message by source type: XML or mixed sources name the configuration file, WMI
		/// gets a fixed text, and any other type leaves the text empty.
		/// </summary>
		private void HandleDataSourceErrorState()
		{

			string text = string.Empty;
			if (snapinGlobals_.DataSource is XmlDataSource || snapinGlobals_.DataSource is MixedDataSource)
			{
				text = string.Format(Resources.MESSAGE_CouldNotReadFromFile, AutoConnectSettingsTools.GetAutoConnectConfigurationFilePath(snapinGlobals_.DataSource));
			}
			else if(snapinGlobals_.DataSource is WmiDataSource)
			{
				text = Resources.MESSAGE_CouldNotReadFromWMI;
			}

			try
			{
				snapinGlobals_.SnapIn?.Console.ShowDialog(
					new MessageBoxParameters
					{
						Caption = Resources.MESSAGE_Caption_Error,
						Text = text,
						Icon = MessageBoxIcon.Error,
						Buttons = MessageBoxButtons.OK
					}
				);
			}
			catch (Exception e)
			{
				// If the console dialog throws, the failure and the intended text are logged and a
				// plain WinForms MessageBox is shown instead.
				Log.Fatal($"Could not display error message due to: {e}", nameof(HandleDataSourceErrorState));
				Log.Err($"Original error message was: {text}. Showing fallback error windows...", nameof(HandleDataSourceErrorState));
				MessageBox.Show(text, Resources.MESSAGE_Caption_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Setting Dirty also writes the same value to snapinGlobals_.IsSnapInInDirtyState, so the
		/// snap-in-wide flag follows this retriever.
		/// </summary>
		public bool Dirty
		{
			get
			{
				return dirty_;
			}
			set
			{
				snapinGlobals_.IsSnapInInDirtyState = dirty_ = value;
			}
		}

		/// <summary>
		/// Takes the same lock that Instance takes, which is reentrant on the same thread. Reading
		/// Instance here may load the data first; changedData is then overwritten onto it and the
		/// state is marked dirty.
		/// </summary>
		public void Merge(RootEntity changedData)
		{
			lock (this)
			{
				Instance.DeepOverwriteWith(changedData, true, false);
				Dirty = true;
			}
		}

		/// <summary>
		/// Leaves instance_ in place, so the next Instance read reloads into the same object; since
		/// Dirty is cleared, any unpublished merged edits are no longer flagged.
		/// </summary>
		public void Reset()
		{
			Initialized = false;
			Dirty = false;
		}
	}
}
