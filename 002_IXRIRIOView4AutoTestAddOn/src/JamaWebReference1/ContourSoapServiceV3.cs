#pragma warning disable 1591
namespace IXRIRIO.View4.AutoTestAddOn.JamaWebReference1 {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System.Web.Services.Protocols;
    using System.Web.Services;
    using System.ComponentModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2046.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ContourSoapServiceV3SoapBinding", Namespace="http://v3.ws.contour.jamasoftware.com")]
    public partial class ContourSoapServiceV3 : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback updateOrganizationOperationCompleted;
        
        private System.Threading.SendOrPostCallback signBaselineOperationCompleted;
        
        private System.Threading.SendOrPostCallback getServerInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback deleteProjectOperationCompleted;
        
        private System.Threading.SendOrPostCallback deleteAttachmentOperationCompleted;
        
        private System.Threading.SendOrPostCallback getFiltersForProjectOperationCompleted;
        
        private System.Threading.SendOrPostCallback createBaselineFromFilterOperationCompleted;
        
        private System.Threading.SendOrPostCallback getTestPlanGroupsOperationCompleted;
        
        private System.Threading.SendOrPostCallback getExecutableTestRunOperationCompleted;
        
        private System.Threading.SendOrPostCallback getChangeRequestAssociationOperationCompleted;
        
        private System.Threading.SendOrPostCallback addLookupOperationCompleted;
        
        private System.Threading.SendOrPostCallback getAttachmentsOperationCompleted;
        
        private System.Threading.SendOrPostCallback addAttachmentToItemOperationCompleted;
        
        private System.Threading.SendOrPostCallback getUsersOperationCompleted;
        
        private System.Threading.SendOrPostCallback getUpstreamRelationshipsOperationCompleted;
        
        private System.Threading.SendOrPostCallback revokeSignatureFromBaselineOperationCompleted;
        
        private System.Threading.SendOrPostCallback deleteRelationshipOperationCompleted;
        
        private System.Threading.SendOrPostCallback getNumItemsFromFilterOperationCompleted;
        
        private System.Threading.SendOrPostCallback addItemOperationCompleted;
        
        private System.Threading.SendOrPostCallback getAvailableWorkflowTransitionsOperationCompleted;
        
        private System.Threading.SendOrPostCallback getDocumentTypeFieldsOperationCompleted;
        
        private System.Threading.SendOrPostCallback addOrganizationOperationCompleted;
        
        private System.Threading.SendOrPostCallback deleteOrganizationOperationCompleted;
        
        private System.Threading.SendOrPostCallback deactivateItemOperationCompleted;
        
        private System.Threading.SendOrPostCallback addPropertyEntryOperationCompleted;
        
        private System.Threading.SendOrPostCallback removeAttachmentFromItemOperationCompleted;
        
        private System.Threading.SendOrPostCallback addItemsOperationCompleted;
        
        private System.Threading.SendOrPostCallback getSubscribersToAnItemOperationCompleted;
        
        private System.Threading.SendOrPostCallback getItemsFromTextSearchOperationCompleted;
        
        private System.Threading.SendOrPostCallback getActivitiesOperationCompleted;
        
        private System.Threading.SendOrPostCallback getReleaseOperationCompleted;
        
        private System.Threading.SendOrPostCallback getOrganizationsOperationCompleted;
        
        private System.Threading.SendOrPostCallback updateCommentOperationCompleted;
        
        private System.Threading.SendOrPostCallback getAttachmentsForItemOperationCompleted;
        
        private System.Threading.SendOrPostCallback getVersionsForItemOperationCompleted;
        
        private System.Threading.SendOrPostCallback getItemOperationCompleted;
        
        private System.Threading.SendOrPostCallback getBaselineOperationCompleted;
        
        private System.Threading.SendOrPostCallback getChangeRequestAssociationsOperationCompleted;
        
        private System.Threading.SendOrPostCallback getProjectsOperationCompleted;
        
        private System.Threading.SendOrPostCallback deactivateProjectOperationCompleted;
        
        private System.Threading.SendOrPostCallback updateItemsOperationCompleted;
        
        private System.Threading.SendOrPostCallback addPropertyListOperationCompleted;
        
        private System.Threading.SendOrPostCallback updatePropertyEntryOperationCompleted;
        
        private System.Threading.SendOrPostCallback getPropertyEntryOperationCompleted;
        
        private System.Threading.SendOrPostCallback isValidDocumentPlacementOperationCompleted;
        
        private System.Threading.SendOrPostCallback getRelationshipsForProjectOperationCompleted;
        
        private System.Threading.SendOrPostCallback addCommentOperationCompleted;
        
        private System.Threading.SendOrPostCallback updateLookupOperationCompleted;
        
        private System.Threading.SendOrPostCallback getItemFieldsOperationCompleted;
        
        private System.Threading.SendOrPostCallback getBaselinesForProjectOperationCompleted;
        
        private System.Threading.SendOrPostCallback updateChangeRequestAssociationOperationCompleted;
        
        private System.Threading.SendOrPostCallback getAttachmentOperationCompleted;
        
        private System.Threading.SendOrPostCallback getItemsWithAttachmentOperationCompleted;
        
        private System.Threading.SendOrPostCallback addProjectOperationCompleted;
        
        private System.Threading.SendOrPostCallback clearSuspectLinksForItemOperationCompleted;
        
        private System.Threading.SendOrPostCallback updateRelationshipOperationCompleted;
        
        private System.Threading.SendOrPostCallback getOrganizationOperationCompleted;
        
        private System.Threading.SendOrPostCallback getUrlForAttachmentOperationCompleted;
        
        private System.Threading.SendOrPostCallback getPropertyListOperationCompleted;
        
        private System.Threading.SendOrPostCallback testConnectionOperationCompleted;
        
        private System.Threading.SendOrPostCallback updateItemValuesOperationCompleted;
        
        private System.Threading.SendOrPostCallback getUserFromAuthOperationCompleted;
        
        private System.Threading.SendOrPostCallback updateItemOperationCompleted;
        
        private System.Threading.SendOrPostCallback clearSuspectLinksForProjectOperationCompleted;
        
        private System.Threading.SendOrPostCallback getVersionOperationCompleted;
        
        private System.Threading.SendOrPostCallback deactivateBaselineOperationCompleted;
        
        private System.Threading.SendOrPostCallback createRelationshipsOperationCompleted;
        
        private System.Threading.SendOrPostCallback getLookupsFromTypeOperationCompleted;
        
        private System.Threading.SendOrPostCallback addReleaseOperationCompleted;
        
        private System.Threading.SendOrPostCallback getDocumentTypeOperationCompleted;
        
        private System.Threading.SendOrPostCallback updateUserOperationCompleted;
        
        private System.Threading.SendOrPostCallback updatePropertyListOperationCompleted;
        
        private System.Threading.SendOrPostCallback getDocumentTypesForProjectOperationCompleted;
        
        private System.Threading.SendOrPostCallback addChangeRequestAssociationOperationCompleted;
        
        private System.Threading.SendOrPostCallback getUrlForItemOperationCompleted;
        
        private System.Threading.SendOrPostCallback isChangeRequestOperationCompleted;
        
        private System.Threading.SendOrPostCallback updateReleaseOperationCompleted;
        
        private System.Threading.SendOrPostCallback deleteChangeRequestAssociationOperationCompleted;
        
        private System.Threading.SendOrPostCallback getCommentOperationCompleted;
        
        private System.Threading.SendOrPostCallback updateProjectOperationCompleted;
        
        private System.Threading.SendOrPostCallback deletePropertyListOperationCompleted;
        
        private System.Threading.SendOrPostCallback moveDocumentOperationCompleted;
        
        private System.Threading.SendOrPostCallback getItemsForProjectAndDocumentTypeOperationCompleted;
        
        private System.Threading.SendOrPostCallback getFilterOperationCompleted;
        
        private System.Threading.SendOrPostCallback deactivateUserOperationCompleted;
        
        private System.Threading.SendOrPostCallback getCommentsOperationCompleted;
        
        private System.Threading.SendOrPostCallback getRelationshipsFromFilterOperationCompleted;
        
        private System.Threading.SendOrPostCallback getDocumentTypesOperationCompleted;
        
        private System.Threading.SendOrPostCallback getUserOperationCompleted;
        
        private System.Threading.SendOrPostCallback getRelationshipOperationCompleted;
        
        private System.Threading.SendOrPostCallback getItemsForProjectOperationCompleted;
        
        private System.Threading.SendOrPostCallback updateBaselineOperationCompleted;
        
        private System.Threading.SendOrPostCallback getLookupTypeOperationCompleted;
        
        private System.Threading.SendOrPostCallback createNewTestCycleOperationCompleted;
        
        private System.Threading.SendOrPostCallback getChildrenOfItemOperationCompleted;
        
        private System.Threading.SendOrPostCallback getDownstreamRelatedOperationCompleted;
        
        private System.Threading.SendOrPostCallback deleteCommentOperationCompleted;
        
        private System.Threading.SendOrPostCallback createBaselineOperationCompleted;
        
        private System.Threading.SendOrPostCallback addUserOperationCompleted;
        
        private System.Threading.SendOrPostCallback getProjectOperationCompleted;
        
        private System.Threading.SendOrPostCallback closeChangeRequestOperationCompleted;
        
        private System.Threading.SendOrPostCallback executeWorkflowTransitionOperationCompleted;
        
        private System.Threading.SendOrPostCallback getCurrentVersionForItemOperationCompleted;
        
        private System.Threading.SendOrPostCallback getItemFieldNamesOperationCompleted;
        
        private System.Threading.SendOrPostCallback deletePropertyEntryOperationCompleted;
        
        private System.Threading.SendOrPostCallback replyToCommentOperationCompleted;
        
        private System.Threading.SendOrPostCallback deleteReleaseOperationCompleted;
        
        private System.Threading.SendOrPostCallback getItemsForBaselineOperationCompleted;
        
        private System.Threading.SendOrPostCallback deactivateLookupOperationCompleted;
        
        private System.Threading.SendOrPostCallback getUpstreamRelatedOperationCompleted;
        
        private System.Threading.SendOrPostCallback getReleasesOperationCompleted;
        
        private System.Threading.SendOrPostCallback getPermissionsByRefAndScopeOperationCompleted;
        
        private System.Threading.SendOrPostCallback getRelationshipTypeListOperationCompleted;
        
        private System.Threading.SendOrPostCallback executeTestRunOperationCompleted;
        
        private System.Threading.SendOrPostCallback getLookupOperationCompleted;
        
        private System.Threading.SendOrPostCallback getNumItemsFromTextSearchOperationCompleted;
        
        private System.Threading.SendOrPostCallback getDownstreamRelationshipsOperationCompleted;
        
        private System.Threading.SendOrPostCallback getItemsFromFilterOperationCompleted;
        
        private System.Threading.SendOrPostCallback addSubscribersToItemOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        public ContourSoapServiceV3() {
            this.Url = global::IXRIRIO.View4.AutoTestAddOn.Properties.Settings.Default.AutoTestAddOn_JamaWebReference1_ContourSoapServiceV3;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public event updateOrganizationCompletedEventHandler updateOrganizationCompleted;
        
        public event signBaselineCompletedEventHandler signBaselineCompleted;
        
        public event getServerInfoCompletedEventHandler getServerInfoCompleted;
        
        public event deleteProjectCompletedEventHandler deleteProjectCompleted;
        
        public event deleteAttachmentCompletedEventHandler deleteAttachmentCompleted;
        
        public event getFiltersForProjectCompletedEventHandler getFiltersForProjectCompleted;
        
        public event createBaselineFromFilterCompletedEventHandler createBaselineFromFilterCompleted;
        
        public event getTestPlanGroupsCompletedEventHandler getTestPlanGroupsCompleted;
        
        public event getExecutableTestRunCompletedEventHandler getExecutableTestRunCompleted;
        
        public event getChangeRequestAssociationCompletedEventHandler getChangeRequestAssociationCompleted;
        
        public event addLookupCompletedEventHandler addLookupCompleted;
        
        public event getAttachmentsCompletedEventHandler getAttachmentsCompleted;
        
        public event addAttachmentToItemCompletedEventHandler addAttachmentToItemCompleted;
        
        public event getUsersCompletedEventHandler getUsersCompleted;
        
        public event getUpstreamRelationshipsCompletedEventHandler getUpstreamRelationshipsCompleted;
        
        public event revokeSignatureFromBaselineCompletedEventHandler revokeSignatureFromBaselineCompleted;
        
        public event deleteRelationshipCompletedEventHandler deleteRelationshipCompleted;
        
        public event getNumItemsFromFilterCompletedEventHandler getNumItemsFromFilterCompleted;
        
        public event addItemCompletedEventHandler addItemCompleted;
        
        public event getAvailableWorkflowTransitionsCompletedEventHandler getAvailableWorkflowTransitionsCompleted;
        
        public event getDocumentTypeFieldsCompletedEventHandler getDocumentTypeFieldsCompleted;
        
        public event addOrganizationCompletedEventHandler addOrganizationCompleted;
        
        public event deleteOrganizationCompletedEventHandler deleteOrganizationCompleted;
        
        public event deactivateItemCompletedEventHandler deactivateItemCompleted;
        
        public event addPropertyEntryCompletedEventHandler addPropertyEntryCompleted;
        
        public event removeAttachmentFromItemCompletedEventHandler removeAttachmentFromItemCompleted;
        
        public event addItemsCompletedEventHandler addItemsCompleted;
        
        public event getSubscribersToAnItemCompletedEventHandler getSubscribersToAnItemCompleted;
        
        public event getItemsFromTextSearchCompletedEventHandler getItemsFromTextSearchCompleted;
        
        public event getActivitiesCompletedEventHandler getActivitiesCompleted;
        
        public event getReleaseCompletedEventHandler getReleaseCompleted;
        
        public event getOrganizationsCompletedEventHandler getOrganizationsCompleted;
        
        public event updateCommentCompletedEventHandler updateCommentCompleted;
        
        public event getAttachmentsForItemCompletedEventHandler getAttachmentsForItemCompleted;
        
        public event getVersionsForItemCompletedEventHandler getVersionsForItemCompleted;
        
        public event getItemCompletedEventHandler getItemCompleted;
        
        public event getBaselineCompletedEventHandler getBaselineCompleted;
        
        public event getChangeRequestAssociationsCompletedEventHandler getChangeRequestAssociationsCompleted;
        
        public event getProjectsCompletedEventHandler getProjectsCompleted;
        
        public event deactivateProjectCompletedEventHandler deactivateProjectCompleted;
        
        public event updateItemsCompletedEventHandler updateItemsCompleted;
        
        public event addPropertyListCompletedEventHandler addPropertyListCompleted;
        
        public event updatePropertyEntryCompletedEventHandler updatePropertyEntryCompleted;
        
        public event getPropertyEntryCompletedEventHandler getPropertyEntryCompleted;
        
        public event isValidDocumentPlacementCompletedEventHandler isValidDocumentPlacementCompleted;
        
        public event getRelationshipsForProjectCompletedEventHandler getRelationshipsForProjectCompleted;
        
        public event addCommentCompletedEventHandler addCommentCompleted;
        
        public event updateLookupCompletedEventHandler updateLookupCompleted;
        
        public event getItemFieldsCompletedEventHandler getItemFieldsCompleted;
        
        public event getBaselinesForProjectCompletedEventHandler getBaselinesForProjectCompleted;
        
        public event updateChangeRequestAssociationCompletedEventHandler updateChangeRequestAssociationCompleted;
        
        public event getAttachmentCompletedEventHandler getAttachmentCompleted;
        
        public event getItemsWithAttachmentCompletedEventHandler getItemsWithAttachmentCompleted;
        
        public event addProjectCompletedEventHandler addProjectCompleted;
        
        public event clearSuspectLinksForItemCompletedEventHandler clearSuspectLinksForItemCompleted;
        
        public event updateRelationshipCompletedEventHandler updateRelationshipCompleted;
        
        public event getOrganizationCompletedEventHandler getOrganizationCompleted;
        
        public event getUrlForAttachmentCompletedEventHandler getUrlForAttachmentCompleted;
        
        public event getPropertyListCompletedEventHandler getPropertyListCompleted;
        
        public event testConnectionCompletedEventHandler testConnectionCompleted;
        
        public event updateItemValuesCompletedEventHandler updateItemValuesCompleted;
        
        public event getUserFromAuthCompletedEventHandler getUserFromAuthCompleted;
        
        public event updateItemCompletedEventHandler updateItemCompleted;
        
        public event clearSuspectLinksForProjectCompletedEventHandler clearSuspectLinksForProjectCompleted;
        
        public event getVersionCompletedEventHandler getVersionCompleted;
        
        public event deactivateBaselineCompletedEventHandler deactivateBaselineCompleted;
        
        public event createRelationshipsCompletedEventHandler createRelationshipsCompleted;
        
        public event getLookupsFromTypeCompletedEventHandler getLookupsFromTypeCompleted;
        
        public event addReleaseCompletedEventHandler addReleaseCompleted;
        
        public event getDocumentTypeCompletedEventHandler getDocumentTypeCompleted;
        
        public event updateUserCompletedEventHandler updateUserCompleted;
        
        public event updatePropertyListCompletedEventHandler updatePropertyListCompleted;
        
        public event getDocumentTypesForProjectCompletedEventHandler getDocumentTypesForProjectCompleted;
        
        public event addChangeRequestAssociationCompletedEventHandler addChangeRequestAssociationCompleted;
        
        public event getUrlForItemCompletedEventHandler getUrlForItemCompleted;
        
        public event isChangeRequestCompletedEventHandler isChangeRequestCompleted;
        
        public event updateReleaseCompletedEventHandler updateReleaseCompleted;
        
        public event deleteChangeRequestAssociationCompletedEventHandler deleteChangeRequestAssociationCompleted;
        
        public event getCommentCompletedEventHandler getCommentCompleted;
        
        public event updateProjectCompletedEventHandler updateProjectCompleted;
        
        public event deletePropertyListCompletedEventHandler deletePropertyListCompleted;
        
        public event moveDocumentCompletedEventHandler moveDocumentCompleted;
        
        public event getItemsForProjectAndDocumentTypeCompletedEventHandler getItemsForProjectAndDocumentTypeCompleted;
        
        public event getFilterCompletedEventHandler getFilterCompleted;
        
        public event deactivateUserCompletedEventHandler deactivateUserCompleted;
        
        public event getCommentsCompletedEventHandler getCommentsCompleted;
        
        public event getRelationshipsFromFilterCompletedEventHandler getRelationshipsFromFilterCompleted;
        
        public event getDocumentTypesCompletedEventHandler getDocumentTypesCompleted;
        
        public event getUserCompletedEventHandler getUserCompleted;
        
        public event getRelationshipCompletedEventHandler getRelationshipCompleted;
        
        public event getItemsForProjectCompletedEventHandler getItemsForProjectCompleted;
        
        public event updateBaselineCompletedEventHandler updateBaselineCompleted;
        
        public event getLookupTypeCompletedEventHandler getLookupTypeCompleted;
        
        public event createNewTestCycleCompletedEventHandler createNewTestCycleCompleted;
        
        public event getChildrenOfItemCompletedEventHandler getChildrenOfItemCompleted;
        
        public event getDownstreamRelatedCompletedEventHandler getDownstreamRelatedCompleted;
        
        public event deleteCommentCompletedEventHandler deleteCommentCompleted;
        
        public event createBaselineCompletedEventHandler createBaselineCompleted;
        
        public event addUserCompletedEventHandler addUserCompleted;
        
        public event getProjectCompletedEventHandler getProjectCompleted;
        
        public event closeChangeRequestCompletedEventHandler closeChangeRequestCompleted;
        
        public event executeWorkflowTransitionCompletedEventHandler executeWorkflowTransitionCompleted;
        
        public event getCurrentVersionForItemCompletedEventHandler getCurrentVersionForItemCompleted;
        
        public event getItemFieldNamesCompletedEventHandler getItemFieldNamesCompleted;
        
        public event deletePropertyEntryCompletedEventHandler deletePropertyEntryCompleted;
        
        public event replyToCommentCompletedEventHandler replyToCommentCompleted;
        
        public event deleteReleaseCompletedEventHandler deleteReleaseCompleted;
        
        public event getItemsForBaselineCompletedEventHandler getItemsForBaselineCompleted;
        
        public event deactivateLookupCompletedEventHandler deactivateLookupCompleted;
        
        public event getUpstreamRelatedCompletedEventHandler getUpstreamRelatedCompleted;
        
        public event getReleasesCompletedEventHandler getReleasesCompleted;
        
        public event getPermissionsByRefAndScopeCompletedEventHandler getPermissionsByRefAndScopeCompleted;
        
        public event getRelationshipTypeListCompletedEventHandler getRelationshipTypeListCompleted;
        
        public event executeTestRunCompletedEventHandler executeTestRunCompleted;
        
        public event getLookupCompletedEventHandler getLookupCompleted;
        
        public event getNumItemsFromTextSearchCompletedEventHandler getNumItemsFromTextSearchCompleted;
        
        public event getDownstreamRelationshipsCompletedEventHandler getDownstreamRelationshipsCompleted;
        
        public event getItemsFromFilterCompletedEventHandler getItemsFromFilterCompleted;
        
        public event addSubscribersToItemCompletedEventHandler addSubscribersToItemCompleted;
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("updateOrganization", RequestNamespace="http://v3.ws.contour.jamasoftware.com/", ResponseNamespace="http://v3.ws.contour.jamasoftware.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public wsOrganization updateOrganization([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] wsAuth token, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] wsOrganization organization) {
            object[] results = this.Invoke("updateOrganization", new object[] {
                        token,
                        organization});
            return ((wsOrganization)(results[0]));
        }
        
        public void updateOrganizationAsync(wsAuth token, wsOrganization organization) {
            this.updateOrganizationAsync(token, organization, null);
        }
        
        public void updateOrganizationAsync(wsAuth token, wsOrganization organization, object userState) {
            if ((this.updateOrganizationOperationCompleted == null)) {
                this.updateOrganizationOperationCompleted = new System.Threading.SendOrPostCallback(this.OnupdateOrganizationOperationCompleted);
            }
            this.InvokeAsync("updateOrganization", new object[] {
                        token,
                        organization}, this.updateOrganizationOperationCompleted, userState);
        }
        
        private void OnupdateOrganizationOperationCompleted(object arg) {
            if ((this.updateOrganizationCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.updateOrganizationCompleted(this, new updateOrganizationCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("signBaseline", RequestNamespace="http://v3.ws.contour.jamasoftware.com/", ResponseNamespace="http://v3.ws.contour.jamasoftware.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void signBaseline([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] wsAuth token, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] long baselineId, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] [System.Xml.Serialization.XmlIgnoreAttribute()] bool baselineIdSpecified, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string comments, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] out bool @return, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] [System.Xml.Serialization.XmlIgnoreAttribute()] out bool returnSpecified) {
            object[] results = this.Invoke("signBaseline", new object[] {
                        token,
                        baselineId,
                        baselineIdSpecified,
                        comments});
            @return = ((bool)(results[0]));
            returnSpecified = ((bool)(results[1]));
        }
        
        public void signBaselineAsync(wsAuth token, long baselineId, bool baselineIdSpecified, string comments) {
            this.signBaselineAsync(token, baselineId, baselineIdSpecified, comments, null);
        }
        
        public void signBaselineAsync(wsAuth token, long baselineId, bool baselineIdSpecified, string comments, object userState) {
            if ((this.signBaselineOperationCompleted == null)) {
                this.signBaselineOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsignBaselineOperationCompleted);
            }
            this.InvokeAsync("signBaseline", new object[] {
                        token,
                        baselineId,
                        baselineIdSpecified,
                        comments}, this.signBaselineOperationCompleted, userState);
        }
        
        private void OnsignBaselineOperationCompleted(object arg) {
            if ((this.signBaselineCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.signBaselineCompleted(this, new signBaselineCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("getServerInfo", RequestNamespace="http://v3.ws.contour.jamasoftware.com/", ResponseNamespace="http://v3.ws.contour.jamasoftware.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public wsServerInfo getServerInfo([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] wsAuth token) {
            object[] results = this.Invoke("getServerInfo", new object[] {
                        token});
            return ((wsServerInfo)(results[0]));
        }
        
        public void getServerInfoAsync(wsAuth token) {
            this.getServerInfoAsync(token, null);
        }
        
        public void getServerInfoAsync(wsAuth token, object userState) {
            if ((this.getServerInfoOperationCompleted == null)) {
                this.getServerInfoOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetServerInfoOperationCompleted);
            }
            this.InvokeAsync("getServerInfo", new object[] {
                        token}, this.getServerInfoOperationCompleted, userState);
        }
        
        private void OngetServerInfoOperationCompleted(object arg) {
            if ((this.getServerInfoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getServerInfoCompleted(this, new getServerInfoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("deleteProject", RequestNamespace="http://v3.ws.contour.jamasoftware.com/", ResponseNamespace="http://v3.ws.contour.jamasoftware.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void deleteProject([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] wsAuth token, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] wsProject project, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] out bool @return, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] [System.Xml.Serialization.XmlIgnoreAttribute()] out bool returnSpecified) {
            object[] results = this.Invoke("deleteProject", new object[] {
                        token,
                        project});
            @return = ((bool)(results[0]));
            returnSpecified = ((bool)(results[1]));
        }
        
        public void deleteProjectAsync(wsAuth token, wsProject project) {
            this.deleteProjectAsync(token, project, null);
        }
        
        public void deleteProjectAsync(wsAuth token, wsProject project, object userState) {
            if ((this.deleteProjectOperationCompleted == null)) {
                this.deleteProjectOperationCompleted = new System.Threading.SendOrPostCallback(this.OndeleteProjectOperationCompleted);
            }
            this.InvokeAsync("deleteProject", new object[] {
                        token,
                        project}, this.deleteProjectOperationCompleted, userState);
        }
        
        private void OndeleteProjectOperationCompleted(object arg) {
            if ((this.deleteProjectCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.deleteProjectCompleted(this, new deleteProjectCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("deleteAttachment", RequestNamespace="http://v3.ws.contour.jamasoftware.com/", ResponseNamespace="http://v3.ws.contour.jamasoftware.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void deleteAttachment([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] wsAuth token, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] long attachmentDocId, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] [System.Xml.Serialization.XmlIgnoreAttribute()] bool attachmentDocIdSpecified, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] out bool @return, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] [System.Xml.Serialization.XmlIgnoreAttribute()] out bool returnSpecified) {
            object[] results = this.Invoke("deleteAttachment", new object[] {
                        token,
                        attachmentDocId,
                        attachmentDocIdSpecified});
            @return = ((bool)(results[0]));
            returnSpecified = ((bool)(results[1]));
        }
        
        public void deleteAttachmentAsync(wsAuth token, long attachmentDocId, bool attachmentDocIdSpecified) {
            this.deleteAttachmentAsync(token, attachmentDocId, attachmentDocIdSpecified, null);
        }
        
        public void deleteAttachmentAsync(wsAuth token, long attachmentDocId, bool attachmentDocIdSpecified, object userState) {
            if ((this.deleteAttachmentOperationCompleted == null)) {
                this.deleteAttachmentOperationCompleted = new System.Threading.SendOrPostCallback(this.OndeleteAttachmentOperationCompleted);
            }
            this.InvokeAsync("deleteAttachment", new object[] {
                        token,
                        attachmentDocId,
                        attachmentDocIdSpecified}, this.deleteAttachmentOperationCompleted, userState);
        }
        
        private void OndeleteAttachmentOperationCompleted(object arg) {
            if ((this.deleteAttachmentCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.deleteAttachmentCompleted(this, new deleteAttachmentCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
    }
}

#pragma warning restore 1591
