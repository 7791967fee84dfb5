/*
 * Hosts one trend-viewer tab. It turns the child tree nodes of tabHeaderItem into legend entries,
 * point-line graphs and Y axes in the embedded IGfWPF chart, and keeps them in step with the
 * application's rebuild events. rebuildList is the central pass: it recreates the entries, creates
 * or drops graphs through several dictionaries keyed by tree node or parameter id, then reassigns
 * Y axes, event subscriptions and value-table rows. In online mode, parameter time-change events
 * append points and mark graphs pending, and a one-second dispatcher timer redraws them. Curves
 * loaded from files enter as dummy entries with no tree node and can be saved, printed or edited
 * like the others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using IXRIRIO.IGfWPF;
using System.Collections.ObjectModel;
using IXRIRIO.CoreObjects;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonWPFControls;
using System.Globalization;
using System.Collections;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using Microsoft.Win32;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.View4.TrendViewerAddOn
{
	/// <summary>
	/// Interaction logic for CTrendViewerControl.xaml
	/// </summary>
	public partial class CTrendViewerControl : UserControl
	{
		/// <summary>
		/// Interval of m_onlineUpdateTimer, so appended online points are redrawn in batches at
		/// most once per second rather than on every incoming sample.
		/// </summary>
		private static readonly TimeSpan ONLINE_UPDATE_TIME = new TimeSpan( 0, 0, 1 );

		/// <summary>
		/// OFFLINE ignores incoming samples; ONLINE_START means the next sample defines time zero
		/// and then switches the state to ONLINE; ONLINE appends samples relative to that zero.
		/// </summary>
		private enum TOnlineModeState
		{
			OFFLINE,
			ONLINE_START,
			ONLINE
		}

		/// <summary>
		/// Default curve colours handed out in turn by generateDefaultGraphSettings to parameters
		/// without their own default colour; after the eighth entry the counter wraps back to red.
		/// </summary>
		private static readonly Color[] DEFAULT_COLOR_TABLES = new Color[]
			{
				Colors.Red, Colors.Green, Colors.Blue, Color.FromRgb( 230, 200, 0 ),
				Colors.Magenta, Colors.Cyan, Colors.DarkRed, Colors.DarkGreen
			};
		/// <summary>
		/// When a graph holds this many points (2^20), the oldest REMOVE_POINT_COUNT points are
		/// dropped before the next online point is appended, so online memory stays bounded.
		/// </summary>
		private const int MAX_POINT_COUNT = 1048576;
		private const int REMOVE_POINT_COUNT = 16384;

		/// <summary>
		/// Free-text comment of the tab; online start overwrites it with the time-zero stamp, and
		/// it is saved as the COMMENT row of the _INFO table and printed under the legend when
		/// non-empty.
		/// </summary>
		public static readonly DependencyProperty commentProperty = DependencyProperty.Register( "comment", typeof( string ), typeof( CTrendViewerControl ), new FrameworkPropertyMetadata( "" ) );
		public string comment
		{
			get { return (string)GetValue( commentProperty ); }
			set { SetValue( commentProperty, value ); }
		}

		/// <summary>
		/// Items shown in the legend list: visible, valid tree-node entries first, followed by all
		/// dummy entries; most passes over "current" graphs iterate this collection.
		/// </summary>
		ObservableCollection<CTrendViewerEntry> m_listData = new ObservableCollection<CTrendViewerEntry>();
		/// <summary>
		/// Visible tree nodes mapped to their entries; removeUnusedGraphs treats any graph whose
		/// node is missing here as unused, and updateOrRebuild compares it with node visibility.
		/// </summary>
		Dictionary<IBaseTreeNode, CTrendViewerEntry> m_listDataDict = new Dictionary<IBaseTreeNode, CTrendViewerEntry>();
		Dictionary<IBaseTreeNode, CPointLineGraph> m_treeNodeGraphDict = new Dictionary<IBaseTreeNode, CPointLineGraph>();
		/// <summary>
		/// Graphs grouped by parameter id, because several tree nodes may refer to the same
		/// parameter and each online sample of that parameter must reach all of them; a key is
		/// removed once its list empties.
		/// </summary>
		Dictionary<int, IList<CPointLineGraph>> m_parameterGraphDict = new Dictionary<int, IList<CPointLineGraph>>();
		Dictionary<IBaseTreeNode, CPointLineGraphSimpleLegendItem> m_legendItemDict = new Dictionary<IBaseTreeNode, CPointLineGraphSimpleLegendItem>();
		/// <summary>
		/// Graphs of loaded curves (entries whose treeNode is null); getGraphFromEntry looks these
		/// up here instead of in m_treeNodeGraphDict.
		/// </summary>
		Dictionary<CTrendViewerEntry, CPointLineGraph> m_dummyGraphsDict = new Dictionary<CTrendViewerEntry, CPointLineGraph>();
		/// <summary>
		/// Persistent display settings per tree node; unlike the graph dictionaries, entries here
		/// survive a node becoming invisible and are only removed when the entry is deleted.
		/// </summary>
		Dictionary<IBaseTreeNode, CTrendViewerGraphProperties> m_graphSettingsDict = new Dictionary<IBaseTreeNode, CTrendViewerGraphProperties>();
		List<CTrendViewerEntry> m_dummyEntryList = new List<CTrendViewerEntry>();
		/// <summary>
		/// Y range source for each dummy entry: either a double[2] holding min and max, or a
		/// string[] of combo items; updateDummyEntryYAxe picks the axis kind by this runtime type.
		/// </summary>
		Dictionary<CTrendViewerEntry, object> m_dummyRangesDict = new Dictionary<CTrendViewerEntry, object>();

		CTrendViewerControl.TOnlineModeState m_onlineState = TOnlineModeState.OFFLINE;
		/// <summary>
		/// Nodes whose parameter already has parameter_lastDeviceTimeChangedEvent attached, so
		/// updateEventHandlers subscribes each node once and can detach nodes that left the tab.
		/// </summary>
		HashSet<IBaseTreeNode> m_lastDeviceTimeChangedEventHashSet = new HashSet<IBaseTreeNode>();
		/// <summary>
		/// Graphs that received online points since the last timer tick; the set avoids calling
		/// dataUpdated more than once per graph per tick.
		/// </summary>
		HashSet<CPointLineGraph> m_pendingUpdateGraphs = new HashSet<CPointLineGraph>();
		DispatcherTimer m_onlineUpdateTimer;
		/// <summary>
		/// Device time of the first sample after startOnline; every online x value is seconds
		/// elapsed since this instant.
		/// </summary>
		DateTime m_onlineStartTime = DateTime.MinValue;

		/// <summary>
		/// Node whose properties dialog is open; rebuildList skips reapplying stored settings to it
		/// so the dialog's live edits are not overwritten.
		/// </summary>
		IBaseTreeNode m_editingTreeNode = null;
		int m_nColorCounter = 0;

		/// <summary>
		/// For every fixed (combo) Y axis, maps item text to its integer y position; online combo
		/// values are looked up here, and the entry is dropped with its axis in removeUnusedAxes.
		/// </summary>
		Dictionary<CFixedAxeCore, Dictionary<string, int>> m_comboValuesDicts = new Dictionary<CFixedAxeCore, Dictionary<string, int>>();

		CTimeXAxe m_xAxe;
		CGrid m_grid;

		/// <summary>
		/// initIGfWPF must run after InitializeComponent, since it uses the chart and image
		/// controls created from XAML; the timer is created stopped and only started by
		/// startOnline.
		/// </summary>
		public CTrendViewerControl()
		{
			InitializeComponent();

			initIGfWPF();

			m_ctrlLegendListView.ItemsSource = m_listData;

			m_ctrlLegendListView.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler( m_ctrlLegendListView_PreviewMouseLeftButtonDown );
			m_ctrlLegendListView.PreviewMouseUp += new System.Windows.Input.MouseButtonEventHandler( m_ctrlLegendListView_PreviewMouseUp );
			m_ctrlLegendListView.MouseMove += new System.Windows.Input.MouseEventHandler( m_ctrlLegendListView_MouseMove );

			m_onlineUpdateTimer = new DispatcherTimer( ONLINE_UPDATE_TIME, DispatcherPriority.Normal, new EventHandler( onlineUpdateTimer_tick ), this.Dispatcher );
		}

		private void applicationRemoteControl_listViewRebuildAndTreeVisualsEvent( object sender, EventArgs e )
		{
			updateOrRebuild();
		}

		/// <summary>
		/// If any child node's visibility differs from whether it already has an entry, the list
		/// shape changed and a full rebuildList runs; otherwise updateList only refreshes cached
		/// properties of existing entries.
		/// </summary>
		private void updateOrRebuild()
		{
			bool rebuild = true;
			foreach (IBaseTreeNode node in tabHeaderItem.treeNode.childNodes)
			{
				if (node.isItemVisible != m_listDataDict.ContainsKey( node ))
				{
					rebuild = false;
					break;
				}
			}

			if (rebuild)
				updateList();
			else
				rebuildList();

		}

		/// <summary>
		/// A database change always forces a full rebuild, because parameters behind existing nodes
		/// may have changed; other changes go through the cheaper visibility check.
		/// </summary>
		private void applicationRemoteControl_allChangedEvent( object sender, IXRIRIO.TV4Interfaces.CRebuildAllEventArgs e )
		{
			if (e.byDatabaseChange)
				rebuildList();
			else
				updateOrRebuild();
		}

		/// <summary>
		/// Attaches the time-change handler to every child node's parameter not yet tracked, then
		/// detaches nodes no longer among the children. Removals are collected first because the
		/// HashSet cannot be modified while it is being enumerated.
		/// </summary>
		private void updateEventHandlers()
		{
			foreach (IBaseTreeNode node in tabHeaderItem.treeNode.childNodes)
			{
				if (!m_lastDeviceTimeChangedEventHashSet.Contains( node ))
				{
					ITV4Parameter parameter = (ITV4Parameter)node.treeItemParameter;
					parameter.lastDeviceTimeChangedEvent += new EventHandler( parameter_lastDeviceTimeChangedEvent );

					m_lastDeviceTimeChangedEventHashSet.Add( node );
				}
			}

			List<IBaseTreeNode> removedNodes = new List<IBaseTreeNode>();
			foreach (IBaseTreeNode node in m_lastDeviceTimeChangedEventHashSet)
			{
				if (!tabHeaderItem.treeNode.childNodes.Contains( node ))
					removedNodes.Add( node );

			}
			foreach (IBaseTreeNode node in removedNodes)
			{
				m_lastDeviceTimeChangedEventHashSet.Remove( node );
				ITV4Parameter parameter = (ITV4Parameter)node.treeItemParameter;
				parameter.lastDeviceTimeChangedEvent -= new EventHandler( parameter_lastDeviceTimeChangedEvent );
			}
		}

		/// <summary>
		/// Runs for each new device value while online. The body is marshalled to the UI thread
		/// when needed, because it touches graphs, axes and the comment dependency property.
		/// </summary>
		private void parameter_lastDeviceTimeChangedEvent( object sender, EventArgs e )
		{
			if (m_onlineState == TOnlineModeState.OFFLINE)
				return;

			ITV4Parameter parameter = (ITV4Parameter)sender;

			MethodInvoker invokable = delegate()
			{
				// The first sample after startOnline fixes time zero, so that sample lands at x =
				// 0 and later ones at their elapsed seconds.
				if (m_onlineState == TOnlineModeState.ONLINE_START)
				{
					m_onlineStartTime = parameter.lastDeviceTime;
					comment = "t0=" + m_onlineStartTime.ToString( "HH:mm:ss, " + m_onlineStartTime.ToShortDateString() );
					m_onlineState = TOnlineModeState.ONLINE;
				}

				if (m_parameterGraphDict.ContainsKey( parameter.id ))
				{
					foreach (CPointLineGraph graph in m_parameterGraphDict[parameter.id])
					{
						bool bHasError = !String.IsNullOrEmpty( parameter.errorMessage );

						trendViewerAddOnWindow.hasTrendViewerOnlineError = bHasError;

						bool isVisible = !bHasError;
						// For example, a device time 2.5 s after m_onlineStartTime gives x = 2.5.
						double x = (parameter.lastDeviceTime - m_onlineStartTime).TotalSeconds;
						if (graph.dataCore.graphPoints.Count > 0)
						{
							double diff = x - graph.dataCore.graphPoints[graph.dataCore.graphPoints.Count - 1].x;
							// Thins samples in individual online mode: minDiff is 90% of the
							// sampling time's integer value, e.g. a value of 10 gives 9, so a
							// sample 8.5 s after the previous point is dropped. The return leaves
							// the whole delegate, so later graphs of this parameter also skip this
							// sample.
							if (trendViewerAddOnWindow.internalOnlineModeType == TTrendViewOnlineModeType.INDIVIDUAL_ONLINE_MODE &&
								trendViewerAddOnWindow.samplingTime != TTrendViewerSamplingTimes.MAX)
							{
								double minDiff = (int)trendViewerAddOnWindow.samplingTime * 0.9;
								if (diff < minDiff)
									return;
							}
						}

						double y = 0;

						if (isVisible)
						{
							// Combo parameters plot the index of their processed text from the
							// axis lookup; text unknown to the axis is stored as an invisible
							// point rather than skipped.
							if (graph.yAxeCore is CFixedAxeCore)
							{
								string processed = parameter.getProcessed();
								var comboValuesDict = m_comboValuesDicts[graph.yAxeCore as CFixedAxeCore];
								if (comboValuesDict.ContainsKey( processed ))
									y = comboValuesDict[processed];
								else
									isVisible = false;
							}
							else
							{
								// Numeric text is parsed with the invariant culture; unparsable,
								// infinite or NaN results become invisible points, which keeps
								// gaps in the curve without breaking axis scaling.
								isVisible = Double.TryParse( parameter.getProcessed(), NumberStyles.Float, CultureInfo.InvariantCulture, out y );
								if (Double.IsInfinity( y ))
									isVisible = false;

								if (Double.IsNaN( y ))
									isVisible = false;
							}
						}

						// The data core decides the concrete list type, so the trim casts to
						// COptimizingLoggingList or to List<TGraphPoint> to reach RemoveRange.
						if (graph.dataCore.graphPoints.Count >= MAX_POINT_COUNT)
						{
							if (graph.dataCore is COptimizingLoggingDataCore)
							{
								COptimizingLoggingList list = graph.dataCore.graphPoints as COptimizingLoggingList;
								list.RemoveRange( 0, REMOVE_POINT_COUNT );
							}
							else
							{
								List<TGraphPoint> list = graph.dataCore.graphPoints as List<TGraphPoint>;
								list.RemoveRange( 0, REMOVE_POINT_COUNT );
							}
						}

						graph.dataCore.graphPoints.Add( new TGraphPoint()
						{
							x = x,
							y = y,
							isVisible = isVisible
						} );

						// The X axis grows for every point, the Y axis only for visible points,
						// since invisible ones carry a placeholder y of 0.
						checkMaxXAxe( x );

						if (isVisible)
							checkMaxYAxe( y, graph.yAxeCore );

						// The graph is only redrawn on the next timer tick, which batches many
						// samples into one dataUpdated call.
						if (!m_pendingUpdateGraphs.Contains( graph ))
							m_pendingUpdateGraphs.Add( graph );
					}
				}
			};

			CWPFInvokeWrapper wrapper = new CWPFInvokeWrapper( this );
			if (wrapper.isInvokeRequired)
				wrapper.invoke( invokable );
			else
				invokable();
		}

		/// <summary>
		/// Redraws every graph touched since the previous tick, then clears the set so the next
		/// tick starts empty.
		/// </summary>
		private void onlineUpdateTimer_tick( object sender, EventArgs args )
		{
			foreach (CPointLineGraph graph in m_pendingUpdateGraphs)
			{
				graph.dataUpdated();
			}

			m_pendingUpdateGraphs.Clear();
		}

		/// <summary>
		/// Lets each entry raise change notifications for its cached properties; if any entry
		/// reports a change, Y axes are recomputed once after the loop rather than per entry.
		/// </summary>
		private void updateList()
		{
			bool bYAxesMustBeUpdated = false;

			foreach (CTrendViewerEntry entry in m_listData)
			{
				bool updated = false;

				entry.fireEventsOfCachedProperties( out updated );

				bYAxesMustBeUpdated |= updated;
			}

			if (bYAxesMustBeUpdated)
				updateYAxes();
		}

		/// <summary>
		/// Snapshots the selection first, since clearing m_listData discards the old entry objects;
		/// new entries are then reselected by matching tree node.
		/// </summary>
		internal void rebuildList()
		{
			CTrendViewerEntry[] selectedEntries = new CTrendViewerEntry[m_ctrlLegendListView.SelectedItems.Count];
			m_ctrlLegendListView.SelectedItems.CopyTo( selectedEntries, 0 );
			m_ctrlLegendListView.SelectedItems.Clear();

			m_listData.Clear();
			m_listDataDict.Clear();

			foreach (IBaseTreeNode node in tabHeaderItem.treeNode.childNodes)
			{
				// Invalid nodes get no entry and no graph; valid but invisible nodes still get a
				// graph and settings here, but because they are not in m_listDataDict,
				// removeUnusedGraphs drops that graph again at the end while their settings stay.
				if (!isValidTreeNode( node ))
					continue;

				CTrendViewerEntry entry = new CTrendViewerEntry();
				entry.treeNode = node;

				if (entry.treeNode.isItemVisible)
				{
					m_listData.Add( entry );
					m_listDataDict.Add( node, entry );
				}

				if (!m_treeNodeGraphDict.ContainsKey( node ))
					addNewGraph( node );

				// if the current graph is the graph of the node being edited, we don't want it to
				// be updated by its trend viewer node properties
				if (m_editingTreeNode != node)
					m_graphSettingsDict[node].applyToGraph( m_treeNodeGraphDict[node] );

				// Binding expressions are refreshed so that renamed parameters show the new names
				// without recreating the graph.
				entry.legendItem = m_legendItemDict[node];
				m_treeNodeGraphDict[entry.treeNode].GetBindingExpression( CGraph.graphNameProperty ).UpdateTarget();
				m_treeNodeGraphDict[entry.treeNode].GetBindingExpression( CGraph.graphShortNameProperty ).UpdateTarget();

				foreach (CTrendViewerEntry selectedEntry in selectedEntries)
				{
					if (entry.treeNode == selectedEntry.treeNode)
					{
						m_ctrlLegendListView.SelectedItems.Add( entry );
						break;
					}
				}
			}

			// re-add the dummies AFTER the others
			foreach (CTrendViewerEntry dummyEntry in m_dummyEntryList)
			{
				// Dummy entries are reused as the same objects, so their selection is restored by
				// reference rather than by tree node.
				m_listData.Add( dummyEntry );

				foreach (CTrendViewerEntry selectedEntry in selectedEntries)
				{
					if (dummyEntry == selectedEntry)
					{
						m_ctrlLegendListView.SelectedItems.Add( dummyEntry );
						break;
					}
				}
			}

			// Order matters: unused graphs are removed before updateYAxes, so their points no
			// longer widen the axis ranges computed from m_parameterGraphDict, and before
			// updateDataTableRows, which reads the final m_listData.
			removeUnusedGraphs();

			updateYAxes();

			updateEventHandlers();

			updateDataTableRows();
		}

		/// <summary>
		/// Pushes the window's optimisation switch to every current graph whose data core supports
		/// it.
		/// </summary>
		internal void updateOptimizationSetting()
		{
			foreach (CTrendViewerEntry entry in m_listData)
			{
				CPointLineGraph graph = getGraphFromEntry( entry );

				// Curves loaded from a .log file keep their plain logging core.
				COptimizingLoggingDataCore core = graph.dataCore as COptimizingLoggingDataCore;
				if (core != null)
					core.isOptimizationEnabled = trendViewerAddOnWindow.isOptimizationEnabled;
			}
		}

		/// <summary>
		/// Creates the graph for a node and registers it in the tree-node, parameter-id and legend
		/// dictionaries. Precision comes from the parameter's decimal places, e.g. 2 places give 1
		/// / 10^2 = 0.01; other parameters use the main table's precision.
		/// </summary>
		private void addNewGraph( IBaseTreeNode a_node )
		{
			CPointLineGraph graph = new CPointLineGraph();

			double myPrecition = trendViewerAddOnWindow.database.currentMainTable.precision;

			if (a_node.treeItemParameter is IBaseValueParameter)
				myPrecition = 1.0 / Math.Pow( 10, ((IBaseValueParameter)a_node.treeItemParameter).getDecimalPlaces() );

			graph.dataCore = new COptimizingLoggingDataCore()
			{
				precision = myPrecition,
				isOptimizationEnabled = trendViewerAddOnWindow.isOptimizationEnabled,
			};

			graph.xAxeCore = m_xAxe.axeCore;

			graph.fixedXFormatString = "0.000";
			graph.fixedYFormatString = "0";

			if (a_node.treeItemParameter is IBaseValueParameter)
				graph.fixedYFormatString = CAnsiCFormatter.getNETFormatString( ( (IBaseValueParameter)a_node.treeItemParameter ).formatConversion );

			// Legend items are created here and shown in the list view instead of inside the
			// chart, so the chart's own legend type is cleared.
			graph.legendItemType = null;

			m_ctrlIGfWPF.foregroundMainGraphPanel.Children.Add( graph );
			m_treeNodeGraphDict.Add( a_node, graph );

			if (!m_parameterGraphDict.ContainsKey( a_node.treeItemParameter.id ))
				m_parameterGraphDict.Add( a_node.treeItemParameter.id, new List<CPointLineGraph>( 1 ) );
			m_parameterGraphDict[a_node.treeItemParameter.id].Add( graph );

			Binding nameBinding = new Binding();
			nameBinding.Source = a_node.treeItemParameter;
			nameBinding.Converter = new CParameterToNameConverter();
			graph.SetBinding( CGraph.graphNameProperty, nameBinding );

			Binding shortNameBinding = new Binding();
			shortNameBinding.Source = a_node.treeItemParameter;
			shortNameBinding.Converter = new CParameterToShortNameConverter();
			graph.SetBinding( CGraph.graphShortNameProperty, shortNameBinding );

			m_legendItemDict.Add( a_node, new CPointLineGraphSimpleLegendItem( graph ) );

			// Check if there's an entry about that node's properties
			if (!m_graphSettingsDict.ContainsKey( a_node ))
			{
				CTrendViewerGraphProperties nodeEntry = generateDefaultGraphSettings( a_node );
				m_graphSettingsDict.Add( a_node, nodeEntry );
			}

		}

		/// <summary>
		/// Builds solid-line, circle-point settings. A defaultColor of 0 takes the next table
		/// colour; otherwise the value is unpacked as ARGB, e.g. 0xFF00FF00 gives A=255, R=0,
		/// G=255, B=0. The line brush uses the same colour as the points.
		/// </summary>
		private CTrendViewerGraphProperties generateDefaultGraphSettings( IBaseTreeNode a_node )
		{
			CTrendViewerGraphProperties nodeEntry = new CTrendViewerGraphProperties();
			nodeEntry.dashStyle = TDashStyle.Solid;
			nodeEntry.drawPointStyle = TDrawPointStyles.Circle;

			ITV4Parameter tv4Parameter = a_node.treeItemParameter as ITV4Parameter;

			if (tv4Parameter.defaultColor == 0)
			{
				nodeEntry.drawPointColor = DEFAULT_COLOR_TABLES[m_nColorCounter];
				m_nColorCounter++;
				m_nColorCounter %= DEFAULT_COLOR_TABLES.Length;
			}
			else
			{
				nodeEntry.drawPointColor = Color.FromArgb( (byte)( tv4Parameter.defaultColor >> 24 & 255 ), (byte)( tv4Parameter.defaultColor >> 16 & 255 ), (byte)( tv4Parameter.defaultColor >> 8 & 255 ), (byte)( tv4Parameter.defaultColor & 255 ) );
			}
			nodeEntry.foreground = new SolidColorBrush( nodeEntry.drawPointColor );
			return nodeEntry;
		}

		/// <summary>
		/// Removal is done from a collected list because m_treeNodeGraphDict cannot change while
		/// enumerated; each graph leaves the panel, its parameter group (dropping empty groups) and
		/// the legend map, but its settings stay.
		/// </summary>
		private void removeUnusedGraphs()
		{
			List<IBaseTreeNode> listNodesToRemove = new List<IBaseTreeNode>();
			foreach (KeyValuePair<IBaseTreeNode, CPointLineGraph> pair in m_treeNodeGraphDict)
			{
				if (!m_listDataDict.ContainsKey( pair.Key ))
					listNodesToRemove.Add( pair.Key );
			}

			foreach (IBaseTreeNode node in listNodesToRemove)
			{
				m_ctrlIGfWPF.foregroundMainGraphPanel.Children.Remove( m_treeNodeGraphDict[node] );
				m_parameterGraphDict[node.treeItemParameter.id].Remove( m_treeNodeGraphDict[node] );

				if (m_parameterGraphDict[node.treeItemParameter.id].Count == 0)
					m_parameterGraphDict.Remove( node.treeItemParameter.id );

				m_treeNodeGraphDict.Remove( node );
				m_legendItemDict.Remove( node );
			}
		}

		private CTrendViewerAddOnWindow m_trendViewerAddOnWindow = null;
		/// <summary>
		/// Switching windows moves the rebuild subscriptions from the old window to the new one and
		/// stops online mode on the old one; the new window's resource manager then translates the
		/// control and sets the chart and table language.
		/// </summary>
		internal CTrendViewerAddOnWindow trendViewerAddOnWindow
		{
			get
			{
				return m_trendViewerAddOnWindow;
			}
			set
			{
				if (value == m_trendViewerAddOnWindow)
					return;

				if (m_trendViewerAddOnWindow != null)
				{
					m_trendViewerAddOnWindow.applicationRemoteControl.allChangedEvent -= new
						EventHandler<CRebuildAllEventArgs>( applicationRemoteControl_allChangedEvent );
					m_trendViewerAddOnWindow.applicationRemoteControl.parametersRebuildAndTreeVisualsEvent -= new
						EventHandler( applicationRemoteControl_listViewRebuildAndTreeVisualsEvent );

					stopOnline();
				}

				if (value != null)
				{
					value.applicationRemoteControl.allChangedEvent += new
						EventHandler<CRebuildAllEventArgs>( applicationRemoteControl_allChangedEvent );
					value.applicationRemoteControl.parametersRebuildAndTreeVisualsEvent += new
						EventHandler( applicationRemoteControl_listViewRebuildAndTreeVisualsEvent );

					value.rm.translateControl( this );

					m_ctrlValueTable.setLanguage( value.rm.currentLanguage );
					m_ctrlIGfWPF.language = value.rm.currentLanguage;
					updateDataTableRows();
				}

				m_trendViewerAddOnWindow = value;
			}
		}

		internal CTabHeaderItem tabHeaderItem
		{
			get;
			set;
		}



		/// <summary>
		/// The drop is processed on the communication thread. A copy drop adds the dragged nodes to
		/// this tab; a move drop reorders them before the item under the cursor, or with a null
		/// sibling when dropped on empty space.
		/// </summary>
		private void m_ctrlLegendListView_Drop( object sender, DragEventArgs e )
		{
			MethodInvoker invokable = delegate()
			{
				e.Handled = true;
				e.Effects = DragDropEffects.None;

				if ((e.AllowedEffects & DragDropEffects.Copy) == DragDropEffects.Copy)
				{
					IList<IBaseTreeNode> nodes = e.Data.GetData( e.Data.GetFormats()[0] ) as List<IBaseTreeNode>;
					addTreeNodes( nodes );
				}
				else if ((e.AllowedEffects & DragDropEffects.Move) == DragDropEffects.Move)
				{
					IList<IBaseTreeNode> nodes = e.Data.GetData( e.Data.GetFormats()[0] ) as List<IBaseTreeNode>;
					if (nodes != null)
					{
						ListViewItem item = ( (UIElement)e.OriginalSource ).getVisualParentByType( typeof( ListViewItem ) ) as
							ListViewItem;
						if (item != null)
						{
							CTrendViewerEntry sibling = item.Content as CTrendViewerEntry;
							trendViewerAddOnWindow.applicationRemoteControl.reorderVirtualTreeNodes( nodes,
								sibling.treeNode );
						}
						else
						{
							trendViewerAddOnWindow.applicationRemoteControl.reorderVirtualTreeNodes( nodes, null );
						}

						// Clearing the axes means the next updateYAxes starts without axes and
						// recreates them for the reordered entries.
						m_ctrlIGfWPF.YAxes.Clear();
						trendViewerAddOnWindow.applicationRemoteControl.fireEvents();
					}
				}
			};
			trendViewerAddOnWindow.applicationRemoteControl.beginExecuteDelegateInCommunicationThread(
				invokable );
		}

		/// <summary>
		/// Only nodes passing isValidTreeNode are added; the last flag is true just for the final
		/// valid node, and fireEvents runs once after all additions.
		/// </summary>
		private void addTreeNodes( IList<IBaseTreeNode> a_nodes )
		{
			if (a_nodes != null)
			{
				var validNodes = from node in a_nodes
								 where isValidTreeNode( node )
								 select node;

				foreach (var node in validNodes)
					trendViewerAddOnWindow.applicationRemoteControl.addVirtualTreeNode( tabHeaderItem.treeNode, node, CTrendViewerDirectoryType.singelton, node == validNodes.Last() );

				trendViewerAddOnWindow.applicationRemoteControl.fireEvents();
			}
		}

		/// <summary>
		/// Sets the allowed effect while dragging over the legend. Copy is refused if any visible
		/// dragged node is invalid; move is refused if a visible node is invalid or belongs to
		/// another tab. For an allowed move, the insertion point is highlighted.
		/// </summary>
		private void m_ctrlLegendListView_Draging( object sender, DragEventArgs e )
		{
			removeHoverItem();

			e.Effects = DragDropEffects.None;

			if ((e.AllowedEffects & DragDropEffects.Copy) == DragDropEffects.Copy)
			{
				IList<IBaseTreeNode> nodes = e.Data.GetData( e.Data.GetFormats()[0] ) as List<IBaseTreeNode>;
				if (nodes != null)
				{
					e.Effects = DragDropEffects.Copy;
					foreach (IBaseTreeNode node in nodes)
					{
						if (node.isItemVisible && !isValidTreeNode( node ))
						{
							e.Effects = DragDropEffects.None;
							break;
						}
					}
				}
			}
			else if ((e.AllowedEffects & DragDropEffects.Move) == DragDropEffects.Move)
			{
				IList<IBaseTreeNode> nodes = e.Data.GetData( e.Data.GetFormats()[0] ) as List<IBaseTreeNode>;
				if (nodes != null)
				{
					e.Effects = DragDropEffects.Move;
					foreach (IBaseTreeNode node in nodes)
					{
						if (node.isItemVisible)
						{
							if (!isValidTreeNode( node ))
							{
								e.Effects = DragDropEffects.None;
								break;
							}

							if (node.parentDirectoryTreeNode != tabHeaderItem.treeNode)
							{
								e.Effects = DragDropEffects.None;
								break;
							}
						}
					}

					if (e.Effects == DragDropEffects.Move)
					{
						// The hovered item gets blue at its top edge and the item before it blue
						// at its bottom edge, together marking the gap the nodes will be inserted
						// into.
						ListViewItem hoverItem = ( (UIElement)e.OriginalSource ).getVisualParentByType( typeof( ListViewItem ) ) as ListViewItem;
						if (hoverItem != null)
						{
							m_dragHoverItemBottom = hoverItem;
							m_dragHoverItemBottom.Background = getTopDragHoverBrush();

							int index = m_ctrlLegendListView.ItemContainerGenerator.IndexFromContainer( m_dragHoverItemBottom );
							if (index > 0)
							{
								m_dragHoverItemTop = m_ctrlLegendListView.ItemContainerGenerator.ContainerFromIndex( index - 1 ) as ListViewItem;
								if (m_dragHoverItemTop != null)
								{
									m_dragHoverItemTop.Background = getBottomDragHoverBrush();
								}
							}
						}
						else
						{ // we might be over an empty spot, so just color the last one
							m_dragHoverItemBottom = m_ctrlLegendListView.ItemContainerGenerator.ContainerFromItem( m_listData[m_listData.Count - 1] ) as ListViewItem;
							if (m_dragHoverItemBottom != null)
							{
								m_dragHoverItemBottom.Background = getBottomDragHoverBrush();
							}
						}
					}
				}
			}

			e.Handled = true;
		}

		/// <summary>
		/// A node can be charted only if it is a plain tree item in an individual-flag directory,
		/// is not a string, action or execute parameter, and, for value parameters, has a format
		/// conversion, which is later used for the Y format string.
		/// </summary>
		private bool isValidTreeNode( IBaseTreeNode a_node )
		{
			if (a_node.treeItemType != TTreeItemTypes.ttiTreeItem)
				return false;

			if (!a_node.parentDirectoryTreeNode.treeItemDirectory.individualFlag)
				return false;

			if (a_node.treeItemParameter is IBaseStringParameter)
				return false;

			if (a_node.treeItemParameter.actionFlag || a_node.treeItemParameter.executeFlag)
				return false;

			if (a_node.treeItemParameter is IBaseValueParameter && String.IsNullOrEmpty( ( (IBaseValueParameter)a_node.treeItemParameter ).formatConversion ))
				return false;

			return true;
		}

		/// <summary>
		/// Mouse up ends any pending drag start, so a later move with the button pressed does not
		/// start a drag.
		/// </summary>
		private void m_ctrlLegendListView_PreviewMouseUp( object sender, MouseButtonEventArgs e )
		{
			m_bValidDragStart = false;
		}

		/// <summary>
		/// Tunnelling preview events reach the list view before its items, so this reset runs first
		/// and the item handler then re-arms the drag; a press on empty list space leaves the drag
		/// disarmed.
		/// </summary>
		private void m_ctrlLegendListView_PreviewMouseLeftButtonDown( object sender, MouseButtonEventArgs e )
		{
			m_bValidDragStart = false;
		}

		private Point m_dragStartPoint;
		private bool m_bValidDragStart = false;

		private void listViewItem_PreviewMouseLeftButtonDown( object sender, MouseButtonEventArgs e )
		{
			m_dragStartPoint = e.GetPosition( m_ctrlLegendListView );
			m_bValidDragStart = true;
		}

		/// <summary>
		/// Starts a drag only after the pointer has moved beyond the system drag thresholds from
		/// the armed press point. Only real tree nodes are dragged; a selection of dummy entries
		/// alone starts nothing.
		/// </summary>
		private void m_ctrlLegendListView_MouseMove( object sender, MouseEventArgs e )
		{
			if (e.LeftButton == MouseButtonState.Pressed && m_bValidDragStart)
			{
				// If the mouse moved a significant distance...
				if (Math.Abs( m_dragStartPoint.X - e.GetPosition( m_ctrlLegendListView ).X ) > SystemParameters.MinimumHorizontalDragDistance ||
					Math.Abs( m_dragStartPoint.Y - e.GetPosition( m_ctrlLegendListView ).Y ) > SystemParameters.MinimumVerticalDragDistance)
				{
					// .. set Drag-Data and start the drags
					if (m_ctrlLegendListView.SelectedItems.Count > 0)
					{
						List<IBaseTreeNode> selectedNodes = new List<IBaseTreeNode>( m_ctrlLegendListView.SelectedItems.Count );
						foreach (CTrendViewerEntry entry in m_ctrlLegendListView.SelectedItems)
						{
							if (entry.treeNode != null)
								selectedNodes.Add( entry.treeNode );
						}

						if (selectedNodes.Count == 0)
							return;

						trendViewerAddOnWindow.applicationRemoteControl.doDragNDrop( m_ctrlLegendListView, selectedNodes, TDragOperation.listViewMove );
						removeHoverItem();
					}
				}
			}
		}

		/// <summary>
		/// Light at the top and light blue at the bottom of the item; used on the item above the
		/// insertion gap.
		/// </summary>
		private System.Windows.Media.Brush getBottomDragHoverBrush()
		{
			LinearGradientBrush brush = new LinearGradientBrush(
				new GradientStopCollection( new GradientStop[]{
                new GradientStop( SystemColors.ControlLightLightColor, 0 ),
                new GradientStop( SystemColors.ControlLightLightColor, 0.7 ),
                new GradientStop( Colors.LightBlue, 1 ),
            } ) );
			brush.StartPoint = new Point( 0, 0 );
			brush.EndPoint = new Point( 0, 1 );
			return brush;
		}

		/// <summary>
		/// Same gradient with start and end swapped, so light blue sits at the top of the hovered
		/// item.
		/// </summary>
		private System.Windows.Media.Brush getTopDragHoverBrush()
		{
			LinearGradientBrush brush = new LinearGradientBrush(
				new GradientStopCollection( new GradientStop[]{
                new GradientStop( SystemColors.ControlLightLightColor, 0 ),
                new GradientStop( SystemColors.ControlLightLightColor, 0.7 ),
                new GradientStop( Colors.LightBlue, 1 ),
            } ) );
			brush.StartPoint = new Point( 0, 1 );
			brush.EndPoint = new Point( 0, 0 );
			return brush;
		}

		ListViewItem m_dragHoverItemTop = null;

		ListViewItem m_dragHoverItemBottom = null;

		/// <summary>
		/// ClearValue restores each item's styled background instead of forcing a colour; both
		/// references are nulled so a second call does nothing.
		/// </summary>
		private void removeHoverItem()
		{
			if (m_dragHoverItemTop != null)
			{
				m_dragHoverItemTop.ClearValue( Control.BackgroundProperty );
				m_dragHoverItemTop = null;
			}

			if (m_dragHoverItemBottom != null)
			{
				m_dragHoverItemBottom.ClearValue( Control.BackgroundProperty );
				m_dragHoverItemBottom = null;
			}
		}

		/// <summary>
		/// Configures the single time X axis starting at 0 with range 100 and a grid bound to it.
		/// updateYAxes runs here to create the first placeholder Y axis before the grid needs a Y
		/// core, and the foreground panel is replaced before any graph is added.
		/// </summary>
		private void initIGfWPF()
		{
			m_xAxe = new CTimeXAxe();
			m_xAxe.axeName = "t";
			m_xAxe.axeUnit = "d.hh:mm:ss";
			m_xAxe.axeScrollMode = TAxeScrollMode.alwaysPlusMinus;
			m_xAxe.defaultMin = 0;
			m_xAxe.defaultRange = 100;

			m_ctrlIGfWPF.toolbar.isXLockVisible = false;
			m_ctrlIGfWPF.toolbar.isZoomAllVisible = false;

			m_ctrlIGfWPF.XAxes.Add( m_xAxe );

			m_grid = new CGrid() { xAxeCore = m_xAxe.axeCore };
			updateYAxes();

			m_ctrlIGfWPF.backgroundMainGraphPanel.Children.Add( m_grid );

			m_ctrlIGfWPF.foregroundMainGraphPanel = new CXMarkMainGraphPanel();


			m_ctrlLineGraphImage.Source = (ImageSource)m_ctrlIGfWPF.FindResource( "LineGraphImage" );
			m_ctrlValueTableImage.Source = (ImageSource)m_ctrlIGfWPF.FindResource( "ValueTableImage" );
		}

		private void DeleteCommandBinding_CanExecute( object sender, CanExecuteRoutedEventArgs e )
		{
			e.CanExecute = m_ctrlLegendListView.SelectedItems.Count > 0;
		}

		private void DeleteCommandBinding_Executed( object sender, ExecutedRoutedEventArgs e )
		{
			deleteSelectedEntries();
		}

		/// <summary>
		/// Runs on the communication thread. Dummy entries are removed from all four dummy
		/// collections directly; real entries are deleted through the remote control and lose their
		/// stored settings. rebuildList then drops their graphs.
		/// </summary>
		private void deleteSelectedEntries()
		{
			MethodInvoker invokable = delegate()
			{
				foreach (CTrendViewerEntry entry in m_ctrlLegendListView.SelectedItems)
				{
					if (entry.treeNode == null)
					{
						m_ctrlIGfWPF.foregroundMainGraphPanel.Children.Remove( m_dummyGraphsDict[entry] );
						m_dummyGraphsDict.Remove( entry );
						m_dummyEntryList.Remove( entry );
						m_dummyRangesDict.Remove( entry );
					}
					else
					{
						trendViewerAddOnWindow.applicationRemoteControl.deleteVirtualTreeNode( entry.treeNode );
						m_graphSettingsDict.Remove( entry.treeNode );
					}
				}

				trendViewerAddOnWindow.applicationRemoteControl.fireEvents();

				rebuildList();
			};
			trendViewerAddOnWindow.applicationRemoteControl.beginExecuteDelegateInCommunicationThread(
				invokable, null );
		}

		private void ListViewItem_DoubleClick( object sender, MouseButtonEventArgs e )
		{
			if (e.ChangedButton == MouseButton.Left)
			{
				CTrendViewerEntry entry = m_ctrlLegendListView.ItemContainerGenerator.ItemFromContainer( sender as ListViewItem ) as CTrendViewerEntry;
				editGraphProperties( entry );
			}
		}

		/// <summary>
		/// Snapshots the graph's properties before the dialog edits the live graph; cancelling
		/// restores them, and accepting stores them as node settings for real entries, while dummy
		/// graphs keep the edits only on the graph itself.
		/// </summary>
		private void editGraphProperties( CTrendViewerEntry a_entry )
		{
			m_editingTreeNode = a_entry.treeNode;

			CPointLineGraph graph = getGraphFromEntry( a_entry );

			CPointLineGraphPropertiesDlg dlg = new CPointLineGraphPropertiesDlg();
			dlg.graph = graph;
			dlg.Owner = Application.Current.MainWindow;
			dlg.rm = trendViewerAddOnWindow.rm;

			CTrendViewerGraphProperties currentProperties = CTrendViewerGraphProperties.createFromGraph( graph );

			if (dlg.ShowDialog() != true )
				currentProperties.applyToGraph( graph );

			else if (a_entry.treeNode != null )
				m_graphSettingsDict[a_entry.treeNode] = CTrendViewerGraphProperties.createFromGraph( graph );

			m_editingTreeNode = null;
		}

		/// <summary>
		/// notify changes ob language
		/// </summary>
		internal void signalChangedLanguage()
		{
			trendViewerAddOnWindow.rm.translateControl( this );
			rebuildList();
			m_ctrlValueTable.setLanguage( trendViewerAddOnWindow.rm.currentLanguage );
			m_ctrlIGfWPF.language = trendViewerAddOnWindow.rm.currentLanguage;
		}

		private void m_ctrlDeleteMenuItem_Click( object sender, RoutedEventArgs e )
		{
			trendViewerAddOnWindow.deleteTrendViewer( tabHeaderItem );
		}

		private void m_ctrlLoadMenuItem_Click( object sender, RoutedEventArgs e )
		{
			trendViewerAddOnWindow.loadGraph();
		}

		/// <summary>
		/// Saves the whole tab to the chosen .log file as XML; any exception is shown through the
		/// database's message box provider instead of propagating.
		/// </summary>
		private void m_ctrlSaveMenuItem_Click( object sender, RoutedEventArgs e )
		{
			SaveFileDialog dlg = new SaveFileDialog();
			dlg.Filter = "*.log|*.log";
			if (dlg.ShowDialog() == true)
			{
				try
				{
					CTurboDataSet ds = new CTurboDataSet();
					saveThisControlToDataset( ds );

					ds.saveXml( dlg.FileName );
				}
				catch (Exception ex)
				{
					IMessageBoxProvider provider = trendViewerAddOnWindow.database.getAdditionalValue( "MessageBoxProvider" ) as IMessageBoxProvider;
					provider.Show( trendViewerAddOnWindow.rm.getString( "strErrorSaveFile" ), ex.Message, trendViewerAddOnWindow.rm.getString( "strError" ), ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error );
				}
			}
		}

		/// <summary>
		/// Writes _INFO (comment), _AXES, _MAIN (one row per graph) and one point table per graph
		/// named by its ID. Doubles use the round-trip "r" format with the invariant culture so
		/// they reload exactly.
		/// </summary>
		internal void saveThisControlToDataset( CTurboDataSet a_ds )
		{
			CTurboDataTable mainInfo = new CTurboDataTable( "_INFO" );
			mainInfo.addColumn( "Name" );
			mainInfo.addColumn( "Value" );

			mainInfo.addRow( "COMMENT", comment );

			a_ds.addTable( mainInfo );

			CTurboDataTable axesTable = new CTurboDataTable( "_AXES" );
			axesTable.addColumn( "ID" );
			axesTable.addColumn( "currentMin" );
			axesTable.addColumn( "currentRange" );
			axesTable.addColumn( "absoluteMin" );
			axesTable.addColumn( "absoluteRange" );

			a_ds.addTable( axesTable );

			// The X axis is always index 0 and each distinct Y axis core follows, so a graph's
			// YAxeID in _MAIN is at least 1.
			List<CAxeCore> axeCores = new List<CAxeCore>();
			axeCores.Add( m_ctrlIGfWPF.XAxes[0].axeCore );
			foreach (CYAxe axe in m_ctrlIGfWPF.YAxes )
			{
				if (!axeCores.Contains( axe.axeCore ))
					axeCores.Add( axe.axeCore );
			}

			for (int i = 0; i < axeCores.Count; i++ )
			{
				CAxeCore axe = axeCores[i];
				axesTable.addRow( i.ToString(),
					axe.currentMin.ToString( "r", CultureInfo.InvariantCulture ),
					axe.currentRange.ToString( "r", CultureInfo.InvariantCulture ),
					axe.absoluteMin.ToString( "r", CultureInfo.InvariantCulture ),
					axe.absoluteRange.ToString( "r", CultureInfo.InvariantCulture )
				);
			}

			CTurboDataTable graphInfo = new CTurboDataTable( "_MAIN" );
			graphInfo.addColumn( "ID" );
			graphInfo.addColumn( "Name" );
			graphInfo.addColumn( "Unit" );
			graphInfo.addColumn( "Color" );
			graphInfo.addColumn( "DrawState" );
			graphInfo.addColumn( "DrawPointStyle" );
			graphInfo.addColumn( "LineColor" );
			graphInfo.addColumn( "PointColor" );
			graphInfo.addColumn( "DashStyle" );
			graphInfo.addColumn( "ComboboxTable" );
			graphInfo.addColumn( "FixedYFormatString" );
			graphInfo.addColumn( "YAxeID" );

			a_ds.addTable( graphInfo );

			int newID = 1;
			foreach (CTrendViewerEntry entry in m_listData)
			{
				CPointLineGraph graph = getGraphFromEntry( entry );
				Color lineColorAsColor = ( (SolidColorBrush)graph.foreground ).Color;
				// Packs the line colour as 0x00BBGGRR, e.g. pure red (R=255, G=0, B=0) is written
				// as 255.
				uint lineColorAsUInt = (uint)(
					( (uint)lineColorAsColor.B << 16 ) +
					( (uint)lineColorAsColor.G << 8 ) +
					( (uint)lineColorAsColor.R )
					);

				int pointState;
				// Maps the point style to a numeric draw state: none 0, circle 1, triangles 2,
				// diamonds 3, any other style 1; the style name is stored separately as well.
				switch (graph.drawPointStyle)
				{
					case TDrawPointStyles.Diamond:
					case TDrawPointStyles.FilledDiamond:
						pointState = 3;
						break;
					case TDrawPointStyles.None:
						pointState = 0;
						break;
					case TDrawPointStyles.Circle:
						pointState = 1;
						break;
					case TDrawPointStyles.Triangle:
					case TDrawPointStyles.FilledTriangle:
						pointState = 2;
						break;
					default:
						pointState = 1;
						break;
				}

				string decimalValuesTable = "";
				string logTableTable = "";
				// Combo graphs store their item lookup in an extra table with a unique VALUES_
				// name and leave the format column empty; value graphs store their format string
				// instead.
				if (graph.yAxeCore is CFixedAxeCore)
				{
					logTableTable = "VALUES_" + Guid.NewGuid().ToString();
					CTurboDataTable decimalTable = new CTurboDataTable( logTableTable );
					decimalTable.addColumn( "ID" );
					decimalTable.addColumn( "Value" );
					var comboboxValueLookup = m_comboValuesDicts[graph.yAxeCore as CFixedAxeCore];
					foreach (var pair in comboboxValueLookup)
					{
						decimalTable.addRow( pair.Value.ToString(), pair.Key );
					}
					a_ds.addTable( decimalTable );
				}
				else
				{
					decimalValuesTable = graph.fixedYFormatString;
				}

				int yAxeID = axeCores.IndexOf( graph.yAxeCore );

				graphInfo.addRow( newID.ToString(),
					graph.graphName,
					entry.unit,
					lineColorAsUInt.ToString(),
					pointState.ToString(),
					graph.drawPointStyle.ToString(),
					"0x" + lineColorAsColor.A.ToString( "X2" ) + lineColorAsColor.R.ToString( "X2" ) + lineColorAsColor.G.ToString( "X2" ) + lineColorAsColor.B.ToString( "X2" ),
					"0x" + graph.drawPointColor.A.ToString( "X2" ) + graph.drawPointColor.R.ToString( "X2" ) + graph.drawPointColor.G.ToString( "X2" ) + graph.drawPointColor.B.ToString( "X2" ),
					graph.dashStyle.ToString(),
					logTableTable,
					decimalValuesTable,
					yAxeID.ToString() );

				CTurboDataTable rowDataTable = new CTurboDataTable( newID.ToString() );
				rowDataTable.addColumn( "X" );
				rowDataTable.addColumn( "Y" );

				foreach (TGraphPoint point in graph.dataCore.graphPoints)
				{
					string pointY;
					if (point.isVisible)
						pointY = point.y.ToString( "r", CultureInfo.InvariantCulture );
					else
						pointY = "---";
					// x is stored in milliseconds, truncated toward zero, e.g. 1.2345 s becomes
					// 1234; invisible points are written with "---" as Y.
					rowDataTable.addRow( ( (long)( point.x * 1000 ) ).ToString(), pointY );
				}

				a_ds.addTable( rowDataTable );

				newID++;
			}
		}

		private CPointLineGraph getGraphFromEntry( CTrendViewerEntry a_entry )
		{
			if (a_entry.treeNode == null)
				return m_dummyGraphsDict[a_entry];
			else
				return m_treeNodeGraphDict[a_entry.treeNode];
		}

		/// <summary>
		/// Builds a separate chart for printing with copied axis cores, grids and graphs, so
		/// zooming or scrolling the printout does not move the live chart. Each new graph is given
		/// the same dataCore object as the original.
		/// </summary>
		private void m_ctrlPrintMenuItem_Click( object sender, RoutedEventArgs e )
		{
			CIGfWPF graph = new CIGfWPF();

			graph.toolbar.Visibility = Visibility.Collapsed;
			graph.titleElement = new TextBlock()
			{
				Text = tabHeaderItem.name,
				HorizontalAlignment = HorizontalAlignment.Center,
				FontSize = 14,
				FontWeight = FontWeights.Heavy,
				Margin = new Thickness( 5 )
			};
			graph.legendAreaWidth = GridLength.Auto;

			graph.legendAreaStackPanel.Children.Add( new Border() { Height = 50 } );

			// The copied axis's absolute range is set to its current range, so the printout spans
			// exactly what is on screen.
			CTimeXAxe xAxe = new CTimeXAxe();
			xAxe.keepScalesSmall = false;
			xAxe.axeCore = new CTimeAxeCore( m_xAxe.axeCore );
			xAxe.absoluteMin = xAxe.currentMin;
			xAxe.absoluteRange = xAxe.currentRange;
			graph.XAxes.Add( xAxe );

			foreach (CYAxe yAxe in m_ctrlIGfWPF.YAxes)
			{
				if (yAxe is CFixedYAxe)
				{
					CFixedAxeCore core = (CFixedAxeCore)yAxe.axeCore;
					CFixedYAxe newAxe = new CFixedYAxe( core.items, core.stepWidth );
					newAxe.absoluteMin = core.absoluteMin;
					newAxe.absoluteRange = core.absoluteRange;
					newAxe.currentMin = core.currentMin;
					newAxe.currentRange = core.currentRange;
					newAxe.minimumRange = core.minimumRange;
					newAxe.yAxePlacement = yAxe.yAxePlacement;
					newAxe.keepScalesSmall = true;

					graph.YAxes.Add( newAxe );
				}
				else
				{
					CYAxe newAxe = new CYAxe();
					newAxe.axeCore = new CAxeCore( yAxe.axeCore );
					newAxe.absoluteMin = newAxe.currentMin;
					newAxe.absoluteRange = newAxe.currentRange;
					newAxe.yAxePlacement = yAxe.yAxePlacement;
					newAxe.keepScalesSmall = true;
					graph.YAxes.Add( newAxe );
				}
			}


			foreach (UIElement element in m_ctrlIGfWPF.backgroundMainGraphPanel.Children)
			{
				if (element is CGrid)
				{
					CGrid myGrid = (CGrid)element;
					CGrid newGrid = new CGrid();
					newGrid.foreground = myGrid.foreground;
					newGrid.showXGrid = myGrid.showXGrid;
					newGrid.showYGrid = myGrid.showYGrid;
					newGrid.xAxeCore = xAxe.axeCore;
					// New Y axes were added in the same order as the live ones, so an index from
					// getYAxeIndex on the live chart picks the matching copy.
					newGrid.yAxeCore = graph.YAxes[getYAxeIndex( myGrid )].axeCore;
					graph.backgroundMainGraphPanel.Children.Add( newGrid );
				}
			}

			foreach (CPointLineGraph myGraph in m_ctrlIGfWPF.foregroundMainGraphPanel.Children)
			{
				CPointLineGraph newGraph = new CPointLineGraph();
				newGraph.legendItemType = typeof( CPointLineGraphSimpleLegendItem );
				newGraph.foreground = myGraph.foreground;
				newGraph.drawPointColor = myGraph.drawPointColor;
				newGraph.drawPointStyle = myGraph.drawPointStyle;
				newGraph.dashStyle = myGraph.dashStyle;
				newGraph.graphName = myGraph.graphName;
				newGraph.graphShortName = myGraph.graphShortName;
				newGraph.dataCore = myGraph.dataCore;
				newGraph.xAxeCore = xAxe.axeCore;
				newGraph.yAxeCore = graph.YAxes[getYAxeIndex( myGraph )].axeCore;
				graph.foregroundMainGraphPanel.Children.Add( newGraph );
			}

			if (!String.IsNullOrEmpty( comment ))
			{
				Border commentBorder = new Border()
				{
					BorderBrush = m_ctrlCommentBorder.BorderBrush,
					BorderThickness = m_ctrlCommentBorder.BorderThickness,
					MinWidth = 70,
					Margin = new Thickness( 5, 30, 5, 0 ),
					HorizontalAlignment = HorizontalAlignment.Stretch,
					Padding = new Thickness( 3 ),
				};

				TextBlock commentTextBlock = new TextBlock()
				{
					Text = comment,
					TextWrapping = m_ctrlCommentTextBlock.TextWrapping
				};
				commentBorder.Child = commentTextBlock;

				graph.legendAreaStackPanel.Children.Add( commentBorder );
			}

			trendViewerAddOnWindow.applicationRemoteControl.printFrameworkElement( graph );
		}

		/// <summary>
		/// Position of the content's Y axis core within the live chart's Y axes, or -1 if no axis
		/// uses it.
		/// </summary>
		private int getYAxeIndex( CAxeBoundGraphPanelContent a_axeBoundContent )
		{
			int i = 0;
			foreach (CYAxe axe in m_ctrlIGfWPF.YAxes)
			{
				if (axe.axeCore == a_axeBoundContent.yAxeCore)
					return i;
				i++;
			}
			return -1;
		}

		/// <summary>
		/// Adds a curve loaded from file as a dummy entry with its own graph and data core. NaN
		/// arguments mean "not stored" and trigger derived ranges. Y ranges are kept in
		/// m_dummyRangesDict for updateYAxes, and X ranges are applied directly to the shared X
		/// axis.
		/// </summary>
		internal void addDummyParameter( string a_strName, string a_strShortName, string a_strUnit, System.Windows.Media.Color a_lineColor, System.Windows.Media.Color a_pointColor, TDrawPointStyles a_drawPointStyle, TDashStyle a_dashStyle, CLoggingDataCore a_dataCore, string[] a_strComboboxValues, string a_strFixedYFormatString, double a_fXAbsoluteMin, double a_fXAbsoluteRange, double a_fXCurrentMin, double a_fXCurrentRange, double a_fYAbsoluteMin, double a_fYAbsoluteRange, double a_fYCurrentMin, double a_fYCurrentRange )
		{
			CPointLineGraph graph = new CPointLineGraph() { fixedYFormatString = a_strFixedYFormatString, fixedXFormatString = "0.000" };

			graph.xAxeCore = m_xAxe.axeCore;
			graph.legendItemType = null;
			graph.drawPointStyle = a_drawPointStyle;
			graph.drawPointColor = a_pointColor;
			graph.foreground = new SolidColorBrush( a_lineColor );
			graph.dashStyle = a_dashStyle;
			graph.graphName = a_strName;
			graph.dataCore = a_dataCore;
			if (String.IsNullOrEmpty( a_strShortName ))
				graph.graphShortName = a_strName;
			else
				graph.graphShortName = a_strShortName;

			m_ctrlIGfWPF.foregroundMainGraphPanel.Children.Add( graph );


			CTrendViewerEntry entry = new CTrendViewerEntry();
			entry.unit = a_strUnit;
			// not yet bound, but we temporarily give it our dummy stuff so that they are not null
			entry.legendItem = new CPointLineGraphSimpleLegendItem( graph );
			entry.treeNode = null;

			m_dummyGraphsDict.Add( entry, graph );
			m_dummyEntryList.Add( entry );

			if (a_strComboboxValues == null)
			{
				double[] minMax = new double[2];
				// Without stored Y limits, min and max come from the visible points; with no
				// visible points the range is 0 to 100, and a flat curve is widened by 50 each
				// way, e.g. all y = 3 gives -47 to 53.
				if (Double.IsNaN( a_fYAbsoluteMin ) || Double.IsNaN( a_fYAbsoluteRange ))
				{
					// set minMax initial values to our exptected values
					minMax[0] = Double.MaxValue;
					minMax[1] = Double.MinValue;

					foreach (TGraphPoint point in a_dataCore.graphPoints)
					{
						if (point.isVisible)
						{
							if (point.y < minMax[0])
								minMax[0] = point.y;
							if (point.y > minMax[1])
								minMax[1] = point.y;
						}
					}

					if (minMax[0] == Double.MaxValue)
						minMax[0] = 0;

					if (minMax[1] == Double.MinValue)
						minMax[1] = 100;

					if (minMax[0] == minMax[1])
					{
						minMax[0] -= 50;
						minMax[1] += 50;
					}
				}
				else
				{
					// Stored limits include the 10% padding that updateValueEntryYAxe adds, so it
					// is removed here: absolute min 0 and range 110 give 5 to 105, and the later
					// 5% padding restores 0 to 110.
					double newMax = a_fYAbsoluteRange + a_fYAbsoluteMin;
					double newRange = a_fYAbsoluteRange;

					a_fYAbsoluteMin += ( newRange - newRange / 1.1 ) / 2;
					newMax -= ( newRange - newRange / 1.1 ) / 2;

					minMax[0] = a_fYAbsoluteMin;
					minMax[1] = newMax;
				}

				m_dummyRangesDict.Add( entry, minMax );
			}
			else
			{
				m_dummyRangesDict.Add( entry, a_strComboboxValues );
			}

			// check for x-range only alert (no need to be specific, since we can't possibly have multiple dummys here)
			if (!Double.IsNaN( a_fXAbsoluteMin ) && !Double.IsNaN( a_fXAbsoluteRange ))
			{
				m_xAxe.absoluteMin = a_fXAbsoluteMin;
				m_xAxe.absoluteRange = a_fXAbsoluteRange;
			}
			else if (a_dataCore.graphPoints.Count > 0)
			{
				// this here so that we can expand the axe
				m_xAxe.currentRange = 1;
				m_xAxe.absoluteRange = 1;
				checkMaxXAxe( a_dataCore.graphPoints[a_dataCore.graphPoints.Count - 1].x );
			}

			if (!Double.IsNaN( a_fXCurrentMin ) && !Double.IsNaN( a_fXCurrentRange ))
			{
				m_xAxe.currentMin = a_fXCurrentMin;
				m_xAxe.currentRange = a_fXCurrentRange;
			}
			else
			{
				m_xAxe.currentMin = m_xAxe.absoluteMin;
				m_xAxe.currentRange = m_xAxe.absoluteRange;
			}

			// The defaults become the loaded view, so clearData resets the X axis to it.
			m_xAxe.defaultMin = m_xAxe.currentMin;
			m_xAxe.defaultRange = m_xAxe.currentRange;

			rebuildList();

			// The Y view is applied after rebuildList because only then does updateYAxes give the
			// graph its yAxeCore.
			if (!Double.IsNaN( a_fYCurrentMin ) && !Double.IsNaN( a_fYCurrentRange ))
			{
				graph.yAxeCore.currentMin = a_fYCurrentMin;
				graph.yAxeCore.currentRange = a_fYCurrentRange;
			}
		}

		/// <summary>
		/// Extends the X axis to fit x plus a tenth of the visible range. If the view was within 1%
		/// of the right end, it also scrolls to follow. For example, with absoluteMax taken as
		/// absoluteMin + absoluteRange and min 0, range 100, view 0–100, x = 105 gives range 115
		/// and view 15–115.
		/// </summary>
		private void checkMaxXAxe( double a_fX )
		{
			CAxeCore core = m_xAxe.axeCore;

			bool buildIn = core.absoluteMax - core.currentMax < ( core.absoluteRange / 100.0 );

			if (a_fX > core.absoluteMax)
			{
				core.absoluteRange = a_fX - core.absoluteMin + ( core.currentRange / 10 );
				if (buildIn)
					core.currentMin = core.absoluteMax - core.currentRange;
			}
		}

		/// <summary>
		/// Grows the Y axis by the overshoot plus 5% of its range, and widens the visible range too
		/// when it was already showing that edge. For example, range -5 to 105 and y = 200 gives
		/// diff 100.5 and a new top of 205.5.
		/// </summary>
		private void checkMaxYAxe( double a_fY, CAxeCore a_AxeCore )
		{
			if (a_fY > a_AxeCore.absoluteMax)
			{
				bool buildIn = Math.Abs( a_AxeCore.currentMax - a_AxeCore.absoluteMax ) < a_AxeCore.currentPrecition;
				double diff = a_fY - a_AxeCore.absoluteMax + a_AxeCore.absoluteRange * 0.05;
				a_AxeCore.absoluteRange = a_AxeCore.absoluteRange + diff;
				if (buildIn)
					a_AxeCore.currentRange = a_AxeCore.currentRange + diff;
			}

			if (a_fY < a_AxeCore.absoluteMin)
			{
				bool buildIn = Math.Abs( a_AxeCore.currentMin - a_AxeCore.absoluteMin ) < a_AxeCore.currentPrecition;
				double diff = a_AxeCore.absoluteMin - a_fY + a_AxeCore.absoluteRange * 0.05;
				a_AxeCore.absoluteMin -= diff;
				a_AxeCore.absoluteRange += diff;

				if (buildIn)
				{
					a_AxeCore.currentMin -= diff;
					a_AxeCore.currentRange += diff;
				}
			}
		}

		/// <summary>
		/// With no entries exactly one axis remains, marked "¶". Otherwise every entry is assigned
		/// an axis, unused axes are removed, and current ranges are clamped. The grid always
		/// follows the first axis, so at least one axis must remain.
		/// </summary>
		private void updateYAxes()
		{
			if (m_listData.Count == 0)
			{
				if (m_ctrlIGfWPF.YAxes.Count == 0)
				{
					addNewYAxe();
				}
				while (m_ctrlIGfWPF.YAxes.Count > 1)
				{
					m_ctrlIGfWPF.YAxes.RemoveAt( m_ctrlIGfWPF.YAxes.Count - 1 );
				}
				m_ctrlIGfWPF.YAxes[0].axeUnit = "¶";
			}
			else
			{

				foreach (CTrendViewerEntry entry in m_listData)
				{
					if (entry.treeNode != null)
						updateRealParameterEntryYAxe( entry );
					else
						updateDummyEntryYAxe( entry );
				}

				removeUnusedAxes();
			}

			checkYAxesCurrentRanges();

			m_grid.yAxeCore = m_ctrlIGfWPF.YAxes[0].axeCore;
		}

		/// <summary>
		/// Real value parameters get a numeric axis and every other real parameter is treated as a
		/// combo parameter.
		/// </summary>
		private void updateRealParameterEntryYAxe( CTrendViewerEntry a_entry )
		{
			if (a_entry.treeNode.treeItemParameter is IBaseValueParameter)
				updateValueEntryYAxe( a_entry );
			else
				updateComboParameterEntryYAxe( a_entry );
		}

		private void updateDummyEntryYAxe( CTrendViewerEntry a_entry )
		{
			if (m_dummyRangesDict[a_entry] is Double[])
				updateValueEntryYAxe( a_entry );
			else
				updateComboParameterEntryYAxe( a_entry );
		}

		/// <summary>
		/// Combo entries share a fixed axis only if it holds exactly the same set of items;
		/// otherwise a new fixed axis is appended and used.
		/// </summary>
		private void updateComboParameterEntryYAxe( CTrendViewerEntry a_entry )
		{
			string[] items;
			if (a_entry.treeNode != null)
			{
				IBaseComboParameter parameter = (IBaseComboParameter)a_entry.treeNode.treeItemParameter;
				items = parameter.getLinkedTable().getCurrentNameColumn( parameter.id, parameter.getValueColumn(), parameter.getNameColumn(), parameter.rangeString );
			}
			else
			{
				items = (string[])m_dummyRangesDict[a_entry];
			}

			CFixedYAxe axeWithSameItems = null;
			foreach (CYAxe yAxe in m_ctrlIGfWPF.YAxes)
			{
				CFixedYAxe fixedYAxe = yAxe as CFixedYAxe;
				if (fixedYAxe != null)
				{
					CFixedAxeCore fixedYAxeCore = fixedYAxe.axeCore as CFixedAxeCore;
					if (isComboParameterCompatibleWithFixedAxeCore(fixedYAxeCore,items))
					{
						axeWithSameItems = fixedYAxe;
						break;
					}
				}
			}

			if (axeWithSameItems == null)
			{
				addNewFixedYAxe( items );
				axeWithSameItems = m_ctrlIGfWPF.YAxes[m_ctrlIGfWPF.YAxes.Count - 1] as CFixedYAxe;
			}

			{
				CPointLineGraph graph = getGraphFromEntry( a_entry );
				graph.yAxeCore = axeWithSameItems.axeCore;
			}
		}

		/// <summary>
		/// True only if every non-null parameter item exists on the axis and the number of distinct
		/// items equals the axis item count. For example, axis {A,B,C} with items [A,B,null,B]
		/// gives 2 distinct items, so false.
		/// </summary>
		private bool isComboParameterCompatibleWithFixedAxeCore( CFixedAxeCore a_fixedAxeCore, string[] strParameterItems )
		{
			int uniqueItemsFound = 0;

			HashSet<string> alreadyCheckedValues = new HashSet<string>();
			foreach (string parameterValue in strParameterItems)
			{
				if (parameterValue == null)
					continue;

				if (!m_comboValuesDicts[a_fixedAxeCore].ContainsKey( parameterValue ))
					return false;

				if (!alreadyCheckedValues.Contains( parameterValue ))
				{
					uniqueItemsFound++;
					alreadyCheckedValues.Add( parameterValue );
				}

			}

			return uniqueItemsFound == a_fixedAxeCore.items.Length;
		}

		/// <summary>
		/// Numeric entries share the first non-fixed axis whose unit equals the entry's unit; a new
		/// axis is created if none matches. The axis range is then set from limits, or widened if
		/// the axis already existed.
		/// </summary>
		private void updateValueEntryYAxe( CTrendViewerEntry a_entry )
		{
			CYAxe goodAxe = null;

			foreach (CYAxe yAxe in m_ctrlIGfWPF.YAxes)
			{
				if (!( yAxe is CFixedYAxe ) && yAxe.axeUnit == a_entry.unit)
				{
					goodAxe = yAxe;
					break;
				}
			}

			bool changeUnit = false;

			if (goodAxe == null)
			{
				addNewYAxe();
				goodAxe = m_ctrlIGfWPF.YAxes[m_ctrlIGfWPF.YAxes.Count - 1];

				goodAxe.axeUnit = a_entry.unit;
				changeUnit = true;
			}
			else if (goodAxe.axeUnit == "¶")
			{
				goodAxe.axeUnit = "";
				changeUnit = true;
			}


			bool bHasLimits = false;
			double minY = double.NaN;
			double maxY = double.NaN;

			if (a_entry.treeNode == null)
			{
				bHasLimits = true;
				double[] minMax = (double[])m_dummyRangesDict[a_entry];
				minY = minMax[0];
				maxY = minMax[1];
			}
			else
			{
				IBaseValueParameter parameter = a_entry.treeNode.treeItemParameter as IBaseValueParameter;

				// Parameter min and max are used as limits only when both lie within about
				// ±7.92e28, after converting the raw values to processed values; limits count if
				// either side parses.
				if (parameter.minValue > -7.922816251426434e+28 && parameter.maxValue < 7.922816251426434e+28)
				{
					bHasLimits = Double.TryParse( (string)parameter.getProcessedFromRaw( parameter.minValue.ToString( CultureInfo.InvariantCulture ) ), NumberStyles.Float, CultureInfo.InvariantCulture, out minY );
					bHasLimits |= Double.TryParse( (string)parameter.getProcessedFromRaw( parameter.maxValue.ToString( CultureInfo.InvariantCulture ) ), NumberStyles.Float, CultureInfo.InvariantCulture, out maxY );
				}

				// Existing visible points of every graph for this parameter widen the limits;
				// comparisons with NaN are false, so without parameter limits min and max stay
				// NaN.
				foreach (CPointLineGraph foundGraph in m_parameterGraphDict[parameter.id])
				{
					foreach (TGraphPoint point in foundGraph.dataCore.graphPoints)
					{
						if (point.isVisible)
						{
							if (point.y > maxY)
								maxY = point.y;
							if (point.y < minY)
								minY = point.y;
						}
					}
				}

				CAnsiCFormatter.getNETFormatString( parameter.formatConversion );
			}

			// An empty, inverted or NaN range disables the update and leaves the axis range
			// unchanged.
			if (minY >= maxY)
				bHasLimits = false;

			if (bHasLimits)
			{
				// Adds 5% of the span on each side, e.g. 0 to 100 becomes -5 to 105.
				double diff = maxY - minY;
				minY -= diff * 0.05;
				maxY += diff * 0.05;

				double oldAbsoluteMin = goodAxe.absoluteMin;
				double oldAbsoluteRange = goodAxe.absoluteRange;

				if (changeUnit)
				{
					goodAxe.absoluteMin = minY;
					goodAxe.absoluteRange = maxY - minY;
				}
				else
				{
					if (minY < goodAxe.absoluteMin)
					{
						double diff2 = goodAxe.absoluteMin - minY;
						goodAxe.absoluteMin -= diff2;
						goodAxe.absoluteRange += diff2;
					}
					if (maxY > goodAxe.absoluteMin + goodAxe.absoluteRange)
					{
						double diff2 = maxY - ( goodAxe.absoluteMin + goodAxe.absoluteRange );
						goodAxe.absoluteRange += diff2;
					}

				}

				// Only a real change of the absolute range resets the current and default views to
				// show everything, so a user's zoom survives rebuilds that add nothing.
				if ( oldAbsoluteMin != goodAxe.absoluteMin || oldAbsoluteRange != goodAxe.absoluteRange )
				{
					goodAxe.currentMin = goodAxe.absoluteMin;
					goodAxe.currentRange = goodAxe.absoluteRange;
	
					goodAxe.defaultMin = goodAxe.absoluteMin;
					goodAxe.defaultRange = goodAxe.absoluteRange;
				}
			}

			CPointLineGraph graph = getGraphFromEntry( a_entry );
			graph.yAxeCore = goodAxe.axeCore;

		}

		/// <summary>
		/// An axis no longer used by any entry's graph is removed, along with its combo lookup for
		/// fixed axes. The index steps back after a removal so the next axis is not skipped.
		/// </summary>
		private void removeUnusedAxes()
		{
			for (int i = 0; i < m_ctrlIGfWPF.YAxes.Count; i++)
			{
				CYAxe yAxe = m_ctrlIGfWPF.YAxes[i];
				bool found = false;
				foreach (CTrendViewerEntry entry in m_listData)
				{
					CPointLineGraph graphFromEntry = getGraphFromEntry( entry );
					if (graphFromEntry.yAxeCore == yAxe.axeCore)
					{
						found = true;
						break;
					}
				}

				if (!found)
				{
					if( m_ctrlIGfWPF.YAxes[i] is CFixedYAxe )
						m_comboValuesDicts.Remove( m_ctrlIGfWPF.YAxes[i].axeCore as CFixedAxeCore );
					m_ctrlIGfWPF.YAxes.RemoveAt( i );
					i--;
				}
			}
		}

		/// <summary>
		/// Clamps each current view inside its absolute range. For example, absolute -5 to 105 with
		/// current min 90 and range 50 becomes min 55, range 50.
		/// </summary>
		private void checkYAxesCurrentRanges()
		{
			foreach(CYAxe axe in m_ctrlIGfWPF.YAxes )
			{
				if (axe.currentRange < axe.minimumRange)
					axe.currentRange = axe.minimumRange;

				if (axe.currentRange > axe.absoluteRange)
					axe.currentRange = axe.absoluteRange;

				if (axe.currentMin < axe.absoluteMin)
					axe.currentMin = axe.absoluteMin;

				if (axe.currentMin + axe.currentRange > axe.absoluteMin + axe.absoluteRange)
					axe.currentMin = axe.absoluteMin + axe.absoluteRange - axe.currentRange;

			}

		}

		/// <summary>
		/// Default numeric axis showing -5 to 105, marked with the "¶" unit.
		/// </summary>
		private void addNewYAxe()
		{
			IList<CYAxe> yAxes = m_ctrlIGfWPF.YAxes;
			CYAxe yAxe = new CYAxe();
			yAxe.minimumRange = 0.01;
			yAxe.absoluteMin = -5;
			yAxe.absoluteRange = 110;
			yAxe.currentMin = -5;
			yAxe.currentRange = 110;
			yAxe.defaultMin = -5;
			yAxe.defaultRange = 110;
			yAxe.axeUnit = "¶";
			yAxes.Add( yAxe );
		}

		/// <summary>
		/// Deduplicates the items and numbers them from 0 in first-seen order. The axis spans -1 to
		/// count - 1, e.g. items A, B, C sit at 0, 1, 2 within -1 to 2, and the lookup is
		/// registered in m_comboValuesDicts for online values and saving.
		/// </summary>
		private void addNewFixedYAxe( string[] a_strParameterItems )
		{
			List<string> fixedYAxeItems = new List<string>();
			Dictionary<string, int> newStringValueLookupDict = new Dictionary<string, int>();
			foreach (string parameterValue in a_strParameterItems)
			{
				if (parameterValue != null && !newStringValueLookupDict.ContainsKey( parameterValue ))
				{
					newStringValueLookupDict.Add( parameterValue, fixedYAxeItems.Count );
					fixedYAxeItems.Add( parameterValue );
				}
			}

			CFixedYAxe fixedYAxe = new CFixedYAxe( fixedYAxeItems.ToArray(), 1 );
			fixedYAxe.absoluteMin = -1;
			fixedYAxe.absoluteRange = fixedYAxeItems.Count;
			fixedYAxe.currentMin = -1;
			fixedYAxe.currentRange = fixedYAxeItems.Count;
			fixedYAxe.minimumRange = 1;
			fixedYAxe.defaultMin = -1;
			fixedYAxe.defaultRange = fixedYAxeItems.Count;
			fixedYAxe.keepScalesSmall = false; 
			fixedYAxe.isArrowVisible = true;
			fixedYAxe.yAxePlacement = TYAxePlacement.top;

			m_ctrlIGfWPF.YAxes.Add( fixedYAxe as CYAxe );
			m_comboValuesDicts.Add( fixedYAxe.axeCore as CFixedAxeCore, newStringValueLookupDict );
		}

		private void m_ctrlEditTrendItemMenuItem_Click( object sender, RoutedEventArgs e )
		{
			if ( m_ctrlLegendListView.SelectedItem != null )
			{
				CTrendViewerEntry entry = m_ctrlLegendListView.SelectedItem as CTrendViewerEntry;
				editGraphProperties( entry );
			}
		}

		private void m_ctrlDeleteTrendItemMenuItem_Click( object sender, RoutedEventArgs e )
		{
			deleteSelectedEntries();
		}

		private void m_ctrlLegendListViewContextMenu_Opened( object sender, RoutedEventArgs e )
		{
			m_ctrlDeleteTrendItemMenuItem.IsEnabled = m_ctrlLegendListView.SelectedItems.Count > 0;
			m_ctrlEditTrendItemMenuItem.IsEnabled = m_ctrlLegendListView.SelectedItem != null;
		}

		/// <summary>
		/// Returns the stored settings for a node, creating and storing defaults on first request,
		/// so every caller gets the same object for the same node.
		/// </summary>
		internal CTrendViewerGraphProperties getGraphSettings( IBaseTreeNode a_TreeNode )
		{
			if (!m_graphSettingsDict.ContainsKey( a_TreeNode ))
				m_graphSettingsDict.Add( a_TreeNode, generateDefaultGraphSettings( a_TreeNode ) );
			return m_graphSettingsDict[a_TreeNode];
		}

		/// <summary>
		/// Read-only to outside code: only this assembly can set it, through the private property
		/// key.
		/// </summary>
		public Boolean isLockedAndOnline
		{
			get { return (Boolean)GetValue( isLockedAndOnlineProperty ); }
			internal set { SetValue( isLockedAndOnlinePropertyKey, value ); }
		}

		private static readonly DependencyPropertyKey isLockedAndOnlinePropertyKey = DependencyProperty.RegisterReadOnly( "isLockedAndOnline", typeof( Boolean ), typeof( CTrendViewerControl ), new FrameworkPropertyMetadata( false ) );
		public static readonly DependencyProperty isLockedAndOnlineProperty = isLockedAndOnlinePropertyKey.DependencyProperty;

		/// <summary>
		/// Clears old points and resets the X axis before arming ONLINE_START, so the first
		/// incoming sample starts a fresh time base at zero.
		/// </summary>
		internal void startOnline()
		{
			m_onlineState = TOnlineModeState.ONLINE_START;
			clearData();
			m_onlineUpdateTimer.Start();
		}

		/// <summary>
		/// After this, incoming samples are ignored immediately; points already pending are not
		/// redrawn by the timer.
		/// </summary>
		internal void stopOnline()
		{
			m_onlineState = TOnlineModeState.OFFLINE;
			m_onlineUpdateTimer.Stop();
		}

		private void updateDataTableRows()
		{
			List<IValueTableGraph> graphs = new List<IValueTableGraph>( m_listData.Count );
			foreach (CTrendViewerEntry entry in m_listData)
			{
				CPointLineGraph graph = getGraphFromEntry( entry );
				graphs.Add( graph );
			}
			m_ctrlValueTable.refreshRows( graphs );

		}

		/// <summary>
		/// Empties every current graph's points and redraws it, then resets the X axis to its
		/// defaults, which addDummyParameter may have changed.
		/// </summary>
		internal void clearData()
		{
			foreach (CTrendViewerEntry entry in m_listData)
			{
				var graph = getGraphFromEntry( entry );
				graph.dataCore.graphPoints.Clear();
				graph.dataUpdated();
			}

			m_xAxe.absoluteMin = m_xAxe.defaultMin;
			m_xAxe.absoluteRange = m_xAxe.defaultRange;

			m_xAxe.currentMin = m_xAxe.defaultMin;
			m_xAxe.currentRange = m_xAxe.defaultRange;
		}

		/// <summary>
		/// Reapplies the current format conversion of each real value parameter to its graph's Y
		/// format string.
		/// </summary>
		private void m_ctrlValueTable_refreshRowsEvent( object sender, EventArgs e )
		{
			if (m_listData == null )
				return;

			foreach( var entry in m_listData )
			{
				var graph = getGraphFromEntry( entry );
				if (entry.treeNode != null && entry.treeNode.treeItemParameter is IBaseValueParameter)
					graph.fixedYFormatString = CAnsiCFormatter.getNETFormatString( ( (IBaseValueParameter)entry.treeNode.treeItemParameter ).formatConversion );
			}
		}
	}
}
