/*
 * Sends device command lists described by a flat list of tree items and decodes binary device
 * answers. SendCommandList reads a fixed layout from the items: abort marker, caption,
 * confirmation text, command count, four items per command and an optional flag-modifier block. It
 * asks for confirmation and runs the commands through CCommunicateDialog, either as a modal window
 * or invisibly. It then writes each command's data back into its source item.
 * SendCommandListOnline gates that call on the operating mode, and PostReadSSPTypeA turns a hex
 * answer with a leading type byte into a numeric or text value.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.SyneMex;

namespace IXRIRIO.SyneMex
{
  public class CCommunicationFunctions
  {
    #region VB0TTransferListSend

    public static bool SendCommandList(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
    {


      CStaticLanguage.rm.setLanguage(a_applicationInfo.language);


      // With this marker, the method returns true without sending anything when the operating mode
      // forbids communication.
      bool bVB0TTransferListSend = (a_data[0].Value == "NOT_ON_ABORT"); // sonderbehandlung für abbruch
      string strCaption = a_data[1].Value;
      // This caption suppresses both the confirmation box and the dialog window.
      bool bInvisible = false;
      if (strCaption == "ALL_INVISIBLE")
        bInvisible = true;

      string strMessage = a_data[2].Value;
      // Any answer other than OK returns false before the adapter is fetched, so nothing is sent.
      if (strMessage.Trim() != "" && !bInvisible)
      {



        string short_msg;
        string long_msg;
        CEdit.splitMessageBoxText(strMessage, out short_msg, out long_msg);
        if (CMessageBox.get(a_applicationInfo).Show(short_msg, long_msg, strCaption, ProviderMessageBoxButtons.OKCancel, ProviderMessageBoxIcon.None, ProviderMessageBoxDefaultButton.Button2) != ProviderMessageBoxResultEx.OK)
          return false;
      }


      IEasyCommunicationAdapter com = (IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");


      // The finally disposes the adapter on every path after it is fetched, including both early
      // returns of true.
      try
      {
        if (bVB0TTransferListSend && (((IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode")).getAllowedActions() & TAllowedOperatingModeActions.NO_COMMUNICATION) == TAllowedOperatingModeActions.NO_COMMUNICATION)
          return true;


        // With a count of 2, items 4 to 7 hold type, command, text and data of the first command
        // and items 8 to 11 those of the second, so n ends at 12.
        int nCommandCount = a_data[3].intValue;
        List<CCommunicationCommand> cmdList = new List<CCommunicationCommand>(nCommandCount);
        // The data item of each command sent, so the answers go back to their own items.
        List<int> dataIndexes = new List<int>(nCommandCount);

        int n = 4;


        for (int i = 0; i < nCommandCount; i++)
        {
          CCommunicationCommand c = new CCommunicationCommand();
          // Only the first character of the trimmed type item is used.
          c.type = a_data[n].Value.Trim()[0];
          n++;
          c.command = a_data[n].Value;
          n++;
          c.text = a_data[n].Value;
          n++;
          c.data = a_data[n].Value;
          n++;
          // A command with an empty name is dropped, but its four items are still consumed;
          // dataIndexes gets n - 1, the index of its data item.
          if (!String.IsNullOrEmpty(c.command))
          {
            cmdList.Add(c);
            dataIndexes.Add(n - 1);
          }
        }

        // With nothing to send, no dialog opens and the result is true.
        if (cmdList.Count == 0)
          return true;

        // Optional block after the commands: a count, then pairs of items, each a target item
        // followed by its modifier list.
        if (a_data.Count > n)
        {
          int CountModifyItems = a_data[n].intValue;
          n++;
          for (int i = 0; i < CountModifyItems; i++)
          {
            // A modifier ending in '+' sets its flag and any other last character clears it; a
            // "T_" prefix names a TTreeItemFlags member, otherwise the first two characters are
            // dropped and the rest names a TParameterFlags member, matched case-insensitively.
            string[] modificators = a_data[n + 1].Value.Split(new char[] { ',', ';', '|' });
            foreach (string modifyer in modificators)
            {
              string modStr = modifyer.Trim();
              char ch = modStr[modStr.Length - 1];
              modStr = modStr.Substring(0, modStr.Length - 1);
              if (modStr.StartsWith("T_"))
              {
                modStr = modStr.Substring(2);
                TTreeItemFlags f = (TTreeItemFlags)Enum.Parse(typeof(TTreeItemFlags), modStr, true);
                if (ch == '+')
                  a_data[n].treeItemFlags |= f;
                else
                  a_data[n].treeItemFlags &= ~f;
              }
              else
              {
                modStr = modStr.Substring(2);
                TParameterFlags p = (TParameterFlags)Enum.Parse(typeof(TParameterFlags), modStr, true);
                if (ch == '+')
                  a_data[n].parameterFlags |= p;
                else
                  a_data[n].parameterFlags &= ~p;
              }
            }
            // Moves past the target and its modifier list to the next pair.
            n += 2;
          }
        }

        CCommunicateDialog dlg = new CCommunicateDialog(com, cmdList, a_applicationInfo);
        // Invisible mode blocks this thread in the dialog's polling loop; otherwise the modal
        // window starts the commands when it loads.
        if (bInvisible)
          dlg.procesessCommandsWithoutGUI();
        else
          dlg.ShowDialog();

        if (dlg != null)
          dlg.Dispose();

        // Copies each command's data into the item it came from; for reads this is now the value
        // read from the device.
        for (int i = 0; i < cmdList.Count; i++)
          a_data[dataIndexes[i]].Value = cmdList[i].data;

        // False when the dialog received an error result.
        return !dlg.error;


      }
      finally
      {
        com.Dispose();
      }





    }

    public static bool SendCommandListOnline(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
    {
      if ((((IOperatingMode)a_applicationInfo.getDatabase()).getAllowedActions() & TAllowedOperatingModeActions.NO_ONLINE_FUNCTION) == TAllowedOperatingModeActions.NO_ONLINE_FUNCTION)
        return SendCommandList(a_data, a_applicationInfo);
      return true;
    }



    #endregion

    /// <summary>
    /// Decodes a_data[0].Value as hex: the first byte is a type code and the rest the payload. For
    /// example, "0334120000" gives type 0x03 and bytes 34 12 00 00, read little-endian as Int32
    /// 0x1234 = 4660.
    /// </summary>
    public static bool PostReadSSPTypeA(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
    {
      string strErrorMessage = "";

      // Clears an earlier error so that a successful decode leaves none.
      a_data[0].errorMessage = null;

      try
      {
        // An even length and at least one payload byte are required; non-hex digits and payloads
        // too short for the type make the conversions throw, and the catch below reports both as
        // the same invalid answer.
        if (a_data[0].Value.Length % 2 != 0)
          throw new Exception(CStaticLanguage.rm.getString("strInvalidAnswerFromDevice"));
        if (a_data[0].Value.Length < 4)
          throw new Exception(CStaticLanguage.rm.getString("strInvalidAnswerFromDevice"));

        byte[] data = new byte[a_data[0].Value.Length / 2 - 1];

        byte type = Convert.ToByte(a_data[0].Value.Substring(0, 2), 16);

        for (int i = 0; i < data.Length; i++)
        {
          data[i] = Convert.ToByte(a_data[0].Value.Substring(2 + i * 2, 2), 16);
        }
        bool bLITTLE_ENDIAN = true;
        // These type codes carry big-endian payloads and the others little-endian ones; the bytes
        // are reversed only when the machine's byte order differs.
        if (type == 0x06 || type == 0x07 || type == 0x08 || type == 0x09 || type == 0x0c || type == 0x0d)
          bLITTLE_ENDIAN = false;

        if (BitConverter.IsLittleEndian != bLITTLE_ENDIAN)
          Array.Reverse(data);


        switch (type)
        {
          case 0x01:
            // Reads an unsigned byte, so 0xFF gives 255.
            a_data[0].intValue = (int)data[0];
            break;
          case 0x02:
          case 0x06:
            a_data[0].intValue = (int)BitConverter.ToInt16(data, 0);
            break;
          case 0x03:
          case 0x07:
            a_data[0].intValue = (int)BitConverter.ToInt32(data, 0);
            break;
          case 0x04:
          case 0x08:
            a_data[0].doubleValue = (double)BitConverter.ToSingle(data, 0);

            break;
          case 0x05:
          case 0x09:
            a_data[0].doubleValue = BitConverter.ToDouble(data, 0);
            break;
          case 0x0a:
          case 0x0c:
            a_data[0].intValue = (int)BitConverter.ToUInt16(data, 0);
            break;
          case 0x0b:
          case 0x0d:
            // Stored as text because the unsigned value can exceed the range of int.
            uint ui32 = BitConverter.ToUInt32(data, 0);
            a_data[0].Value = ui32.ToString();
            break;
          case 0x0e:
            // Reinterprets the byte as signed, so 0xFF gives -1.
            a_data[0].intValue = (int)(sbyte)data[0];
            break;
          default:
            strErrorMessage = CStaticLanguage.rm.getString("strInvalidAnswerFromDevice");
            break;

        }
      }
      catch (Exception)
      {
        strErrorMessage = CStaticLanguage.rm.getString("strInvalidAnswerFromDevice");
      }

      if (strErrorMessage != "")
      {
        // a_data[1].intValue is a bit set: bit 0 shows the error in a message box, and bit 1
        // stores it in a_data[0].errorMessage.
        if ((a_data[1].intValue & 0x1) == 0x1)
          CMessageBox.get(a_applicationInfo).Show(strErrorMessage, CStaticLanguage.rm.getString("strError"), ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1);
        if ((a_data[1].intValue & 0x2) == 0x2)
          a_data[0].errorMessage = strErrorMessage;
      }

      // True only when a known type code was decoded without error.
      return strErrorMessage == "";
    }
  }
}
