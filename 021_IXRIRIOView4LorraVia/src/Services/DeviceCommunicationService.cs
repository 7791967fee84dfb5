using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.CoreObjects;
using IXRIRIO.Common;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.View4.LorraVia.Properties;
using IXRIRIO.View4.LorraVia.Resources;
using IXRIRIO.BaseResourceManager;

namespace IXRIRIO.View4.LorraVia.Services
{
  /// <summary> This is a device communication service class. </summary>
  public class DeviceCommunicationService : IDeviceCommunicationService, IDisposable
  {
    /// <summary> This private class is used for handling read operation for one parameter. </summary>
    private class ReadCommunicationItem
    {
      /// <summary> Gets the callback. </summary>
      /// <value> The callback. </value>
      public Action<bool, string, string> Callback { get; }

      /// <summary> Gets the parameter identifier. </summary>
      /// <value> The parameter identifier. </value>
      public string ParameterId { get; }

      /// <summary> Initializes a new instance of the <see cref="ReadCommunicationItem"/> class. </summary>
      /// <param name="a_parameterId"> The parameter identifier. </param>
      /// <param name="a_callback"> The callback. </param>
      /// <exception cref="ArgumentNullException">
      ///   A_parameterId
      ///   or
      ///   callback
      /// </exception>
      public ReadCommunicationItem(string a_parameterId, Action<bool, string, string> a_callback)
      {
        // Only null is rejected here; an empty identifier is accepted despite the message.
        ParameterId = a_parameterId ?? throw new ArgumentNullException("The parameter identifier may not be null or empty!");
        Callback = a_callback ?? throw new ArgumentNullException("The callback may not be null!");
      }
    }

    /// <summary> The application information instance. </summary>
    private IApplicationInfo m_applicationInfo;

    /// <summary> The application remote control instance. </summary>
    private IApplicationRemoteControl m_applicationRemoteControl;

    /// <summary> The easy communication adapter instance. </summary>
    private IEasyCommunicationAdapter m_easyCommunicationAdapter;

    /// <summary> The read communication items collection. </summary>
    private List<ReadCommunicationItem> m_readCommunicationItems = new List<ReadCommunicationItem>();

    /// <summary> The connect to device GUID. </summary>
    private Guid m_connectToDeviceGuid = Guid.Empty;

    /// <summary> The lock instance. </summary>
    private object m_myLock = new object();

    /// <summary> Initializes a new instance of the <see cref="DeviceCommunicationService" /> class. </summary>
    /// <param name="a_applicationInfo"> The application information. </param>
    public DeviceCommunicationService(IApplicationInfo a_applicationInfo)
    {
      m_applicationInfo = a_applicationInfo;
      m_applicationRemoteControl =
        (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
    }

    /// <summary>
    /// Takes the pending reads of a parameter out of the list before their callbacks run, so a read
    /// started from a callback stays pending and the list is not changed while it is enumerated.
    /// </summary>
    private List<ReadCommunicationItem> takeReadCommunicationItems(string a_parameterId)
    {
      List<ReadCommunicationItem> l_matchingItems = m_readCommunicationItems.Where(a_communicationItem => a_communicationItem.ParameterId == a_parameterId).ToList();
      m_readCommunicationItems.RemoveAll(a_communicationItem => a_communicationItem.ParameterId == a_parameterId);
      return l_matchingItems;
    }

    /// <summary>
    /// Handles the <see cref="E:ErrorResultEvent" /> event.
    /// </summary>
    /// <param name="a_Sender">The a  sender.</param>
    /// <param name="a_EventArgs">The a  event arguments.</param>
    private void EasyCommunicationAdapter_errorResultEvent(object a_Sender, IErrorEventArg a_EventArgs)
    {
      lock (m_myLock)
      {
        // All pending reads for the same parameter are taken out and answered by one result, so
        // reading one parameter twice before it completes gives both callbacks the same answer.
        foreach (ReadCommunicationItem l_communicationItem in takeReadCommunicationItems(a_EventArgs.item))
        {
          l_communicationItem.Callback.Invoke(false, null, a_EventArgs.error);
        }
      }
    }

    /// <summary>
    /// Handles the <see cref="E:ReadAsyncResultEvent" /> event.
    /// </summary>
    /// <param name="a_Sender">The a  sender.</param>
    /// <param name="a_ReadEventArgs">The a  read event arguments.</param>
    private void EasyCommunicationAdapter_readAsyncResultEvent(object a_Sender, IReadItemEventArg a_ReadEventArgs)
    {
      lock (m_myLock)
      {
        foreach (ReadCommunicationItem l_communicationItem in takeReadCommunicationItems(a_ReadEventArgs.item))
        {
          l_communicationItem.Callback.Invoke(true, a_ReadEventArgs.Value, null);
        }
      }
    }

    /// <summary> Begins connecting to the device. </summary>
    /// <param name="a_callback"> The callback. </param>
    public void BeginConnectToDevice(Action<bool, string> a_callback)
    {
      lock (m_myLock)
      {
        // If a connection is already open, the caller is told it succeeded at once and
        // m_connectToDeviceGuid is left unchanged.
        if (m_applicationRemoteControl.isDeviceConnectionOpen == false)
        {
          m_connectToDeviceGuid = Guid.NewGuid();
          // The caller's callback is passed as the tag and is cast back in
          // ConnectToDeviceCallback.
          m_applicationRemoteControl.beginConnectToDevice(m_connectToDeviceGuid, CAsyncCommResult.wrap(ConnectToDeviceCallback), true, a_callback);
        }
        else
        {
          a_callback.Invoke(true, string.Empty);
        }
      }
    }

    /// <summary> Begins disconnecting from the device. </summary>
    /// <param name="a_callback">The a  callback.</param>
    public void BeginDisconnectFromDevice(Action<bool, string> a_callback)
    {
      lock (m_myLock)
      {
        if (m_applicationRemoteControl.isDeviceConnectionOpen)
        {
          // The disconnect uses the GUID of the connection made in BeginConnectToDevice.
          m_applicationRemoteControl.beginDisconnectFromDevice(m_connectToDeviceGuid, CAsyncCommResult.wrap(DisconnectFromDeviceCallback), a_callback);
        }
        else
        {
          a_callback.Invoke(true, string.Empty);
        }
        // The adapter is released so that the next BeginRead fetches a new one and subscribes to
        // its events again.
        m_easyCommunicationAdapter?.Dispose();
        m_easyCommunicationAdapter = null;
      }
    }

    /// <summary> Proceeds the read operation for a given parameter. </summary>
    /// <param name="a_parameterId"> The parameter identifier. </param>
    /// <param name="a_callback">The callback.</param>
    public void BeginRead(string a_parameterId, Action<bool, string, string> a_callback)
    {
      lock (m_myLock)
      {
        // The item is registered before readAsync starts, so a result raised synchronously still
        // finds its callback.
        ReadCommunicationItem l_readCommunicationItem = new ReadCommunicationItem(a_parameterId, a_callback);
        m_readCommunicationItems.Add(l_readCommunicationItem);
        // The adapter is obtained and subscribed once, on the first read after construction or
        // after a disconnect.
        if (m_easyCommunicationAdapter == null)
        {
          m_easyCommunicationAdapter = (IEasyCommunicationAdapter)m_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");
          m_easyCommunicationAdapter.readAsyncResultEvent += EasyCommunicationAdapter_readAsyncResultEvent;
          m_easyCommunicationAdapter.errorResultEvent += EasyCommunicationAdapter_errorResultEvent;
        }
        m_easyCommunicationAdapter.readAsync(a_parameterId);
      }
    }

    /// <summary> Begins reading data from the device. </summary>
    /// <param name="a_callback"> The callback. </param>
    public void BeginReadDevice(Action<bool, string> a_callback)
    {
      lock (m_myLock)
      {
        m_applicationRemoteControl.beginReadCompleteDevice(CAsyncCommResult.wrap(DeviceReadCallback), a_callback);
      }
    }

    /// <summary> Begins writing data to the device. </summary>
    /// <param name="a_treeNodes">The tree nodes.</param>
    /// <param name="a_callback">The callback.</param>
    public void BeginWriteTreeNodes(IList<IBaseTreeNode> a_treeNodes, Action<bool, string> a_callback)
    {
      lock (m_myLock)
      {
        // The callback is passed as the tag and is answered in WriteTreeNodesToDeviceCallback.
        m_applicationRemoteControl.beginWriteTreeNodes(a_treeNodes, false, true, true, false,
                                                      CAsyncCommResult.wrap(WriteTreeNodesToDeviceCallback), true, a_callback);
      }
    }

    /// <summary> Disposes the service. </summary>
    public void Dispose()
    {
      m_easyCommunicationAdapter?.Dispose();
      // A non-empty GUID means a connect was started; there is no callback, so the disconnect
      // result is ignored.
      if (m_connectToDeviceGuid != Guid.Empty)
      {
        m_applicationRemoteControl.beginDisconnectFromDevice(m_connectToDeviceGuid, CAsyncCommResult.wrap(DisconnectFromDeviceCallback), null);
      }
    }

    /// <summary> Callback function for the <see cref="IApplicationRemoteControl.beginConnectToDevice"/> method. </summary>
    /// <param name="a_result"> The result. </param>
    /// <param name="a_bVersionConverted"> if set to <c>true</c> [b version converted]. </param>
    /// <param name="a_tag"> The tag. </param>
    private void ConnectToDeviceCallback(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
    {
      // The tag is always the Action passed by BeginConnectToDevice, so the cast holds.
      Action<bool, string> l_callback = ((Action<bool, string>)a_tag);
      switch (a_result)
      {
        // Every cancel or break reason gives the same localized "Aborted" message.
        case (AsyncCommResult.CANCELLED):
        case (AsyncCommResult.CANCELLED_FROM_TOOL):
        case (AsyncCommResult.BREAK):
          l_callback.Invoke(false, ((CBaseLanguageResourceManager)LorraViaResources.LanguageManager).getString("Aborted"));
          break;
        case (AsyncCommResult.SUCCESSFUL):
          l_callback.Invoke(true, string.Empty);
          break;
        // Any result other than success or a cancel counts as a connection failure.
        default:
          l_callback.Invoke(false, ((CBaseLanguageResourceManager)LorraViaResources.LanguageManager).getString("ConnectionFailed"));
          break;
      }
    }

    /// <summary> Callback function for the <see cref="IApplicationRemoteControl.beginReadCompleteDevice" /> method. </summary>
    /// <param name="a_result"> The result. </param>
    /// <param name="a_bVersionConverted"> if set to <c>true</c> [b version converted]. </param>
    /// <param name="a_tag"> The tag. </param>
    private void DeviceReadCallback(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
    {
      Action<bool, string> l_callback = ((Action<bool, string>)a_tag);
      switch (a_result)
      {
        // All cancel and break results share one localized "cancelled" message.
        case (AsyncCommResult.CANCELLED):
        case (AsyncCommResult.CANCELLED_FROM_TOOL):
        case (AsyncCommResult.BREAK):
          l_callback.Invoke(false, ((CBaseLanguageResourceManager)LorraViaResources.LanguageManager).getString("ReadingParametersCancelled"));
          break;
        case (AsyncCommResult.SUCCESSFUL):
          l_callback.Invoke(true, null);
          break;
        // Any other result counts as a read failure.
        default:
          l_callback.Invoke(false, ((CBaseLanguageResourceManager)LorraViaResources.LanguageManager).getString("ReadingParametersFailed"));
          break;
      }
    }

    /// <summary> Callback function for the <see cref="IApplicationRemoteControl.beginDisconnectFromDevice" /> method. </summary>
    /// <param name="a_result"> The result. </param>
    /// <param name="a_bVersionConverted"> if set to <c>true</c> [b version converted]. </param>
    /// <param name="a_tag"> The tag. </param>
    private void DisconnectFromDeviceCallback(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
    {
      // Dispose disconnects without a callback.
      ((Action<bool, string>)a_tag)?.Invoke(a_result == AsyncCommResult.SUCCESSFUL, null);
    }

    /// <summary> Callback function for the <see cref="IApplicationRemoteControl.beginWriteTreeNodes" /> method. </summary>
    /// <param name="a_result"> The result. </param>
    /// <param name="a_bVersionConverted"> if set to <c>true</c> [b version converted]. </param>
    /// <param name="a_tag"> The tag. </param>
    private void WriteTreeNodesToDeviceCallback(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
    {
      Action<bool, string> l_callback = ((Action<bool, string>)a_tag);
      switch (a_result)
      {
        // All cancel and break results share one localized "cancelled" message.
        case (AsyncCommResult.CANCELLED):
        case (AsyncCommResult.CANCELLED_FROM_TOOL):
        case (AsyncCommResult.BREAK):
          l_callback.Invoke(false, ((CBaseLanguageResourceManager)LorraViaResources.LanguageManager).getString("WritingParametersCancelled"));
          break;
        case (AsyncCommResult.SUCCESSFUL):
          l_callback.Invoke(true, null);
          break;
        // Any other result counts as a write failure.
        default:
          l_callback.Invoke(false, ((CBaseLanguageResourceManager)LorraViaResources.LanguageManager).getString("WritingParametersFailed"));
          break;
      }
    }

  }
}
