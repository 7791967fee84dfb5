/*
 * Wraps another message box provider so that a dialog asked again with the same content is
 * answered from a stored record instead of being shown. Each shorter Show overload forwards to the
 * six-argument Show with an empty description and default buttons, icon or default button. That
 * method compares the call with the record given to setMessageBoxData. On a match it returns the
 * stored result; otherwise it shows the dialog through the wrapped provider and stores the new
 * content and answer. setMessageBoxData must be called before any Show, because Show reads the
 * record's fields directly.
 */
using System;
using System.Collections.Generic;

using IXRIRIO.TV4Interfaces;
using IXRIRIO.CoreObjects;
using IXRIRIO.TroFileManager;
using IXRIRIO.TroFileManager.BaseData;
using IXRIRIO.TroFileManager.IDs;
using System.Windows;
using System.Windows.Controls;
using System.Resources;


namespace IXRIRIO.View4.AutoTestAddOn
{
    /// <summary>
    /// MessageBoxDataChanged reports whether the last six-argument Show call went to the wrapped
    /// provider (true) or was answered from the record (false).
    /// </summary>
    public class CAutomaticMessageBoxProvider : IMessageBoxProvider
    {
        public Funktionstest.CMessageBoxData MessageBoxData { get; private set; }
        private IMessageBoxProvider m_defaultMessageBoxProvider;
        public bool MessageBoxDataChanged { get; private set; }

        public CAutomaticMessageBoxProvider(IMessageBoxProvider a_defaultMessageBoxProvider)
        {
            m_defaultMessageBoxProvider = a_defaultMessageBoxProvider;
        }

        public ProviderMessageBoxResultEx Show(string a_strText)
        {
            // The overloads without a description pass an empty one, so they only match a stored
            // record whose description text is also empty.
            return Show(a_strText, "", string.Empty, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.None, ProviderMessageBoxDefaultButton.Button1);
        }

        public ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption)
        {
            return Show(a_strText, "", a_strCaption, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.None, ProviderMessageBoxDefaultButton.Button1);
        }

        public ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption, ProviderMessageBoxButtons a_buttons)
        {
            return Show(a_strText, "", a_strCaption, a_buttons, ProviderMessageBoxIcon.None , ProviderMessageBoxDefaultButton.Button1);
        }

        public ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption, ProviderMessageBoxButtons a_buttons, ProviderMessageBoxIcon a_icon)
        {
            return Show(a_strText, "", a_strCaption, a_buttons, a_icon, ProviderMessageBoxDefaultButton.Button1);
        }

        public ProviderMessageBoxResultEx Show(string a_strText, string a_strCaption, ProviderMessageBoxButtons a_buttons, ProviderMessageBoxIcon a_icon, ProviderMessageBoxDefaultButton a_defaultButton)
        {
            return Show(a_strText, "", a_strCaption, a_buttons, a_icon, a_defaultButton);
        }

        public ProviderMessageBoxResultEx Show(string a_strText, string a_strDescText, string a_strCaption, ProviderMessageBoxButtons a_buttons, ProviderMessageBoxIcon a_icon, ProviderMessageBoxDefaultButton a_defaultButton)
        {
            // Only text, description, buttons and caption are compared; a call that differs only
            // in icon or default button counts as a repeat and gets the stored answer.
            if (a_strText == MessageBoxData.MainQuestionText
                && a_strDescText == MessageBoxData.descriptionText
                && a_buttons == MessageBoxData.buttons
                && a_strCaption == MessageBoxData.caption)
            {
                MessageBoxDataChanged = false;
                return MessageBoxData.dialogResult;
            }
            
            // The record is overwritten before the dialog is shown, so the same object passed to
            // setMessageBoxData now holds the latest question and, after the call, its answer.
            MessageBoxData.MainQuestionText = a_strText;
            MessageBoxData.descriptionText= a_strDescText;
            MessageBoxData.caption= a_strCaption;
            MessageBoxData.buttons = a_buttons;
            MessageBoxData.dialogResult = m_defaultMessageBoxProvider.Show(a_strText, a_strDescText, a_strCaption, a_buttons, a_icon, a_defaultButton);
            MessageBoxDataChanged = true;
            return MessageBoxData.dialogResult;
        }
        

        public void Show(Exception a_exception)
        {
            // The exception overloads and the custom-button overload are not handled by this
            // provider and throw NotSupportedException.
            throw new NotSupportedException();
        }

        public void Show(string a_strError, Exception a_exception)
        {
            throw new NotSupportedException();
        }

        public ProviderMessageBoxResultEx Show(string a_strText, string a_strDescText, string a_strCaption, string[] a_strButtonText, ProviderMessageBoxIcon a_icon, ProviderMessageBoxDefaultButton a_defaultButton, string a_strNotShowAgainDesc, ICollection<KeyValuePair<string, string>> a_translatedDesc)
        {
            throw new NotSupportedException();
        }

        public void setMessageBoxData(Funktionstest.CMessageBoxData a_MessageBoxData)
        {
            MessageBoxData= a_MessageBoxData;
        }

        /// <summary>
        /// The language is ignored; texts are passed through to the wrapped provider as given.
        /// </summary>
        public void setLanguage(String a_strLanguage)
        {
        }
    }
}
