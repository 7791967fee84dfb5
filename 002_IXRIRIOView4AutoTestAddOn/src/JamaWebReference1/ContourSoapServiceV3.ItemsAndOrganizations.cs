/*
 * Exposes operations of a remote SOAP service as methods on this proxy, each in three forms: a
 * blocking call, an async start that takes an optional caller token, and a private completion
 * relay. The blocking form passes its arguments, in declared order, to the base Invoke, which
 * sends a document-literal wrapped request and returns an object array holding the return value
 * followed by any out values. The async form creates and caches a SendOrPostCallback for its
 * operation on first use, then calls InvokeAsync under the same operation name. When the reply
 * arrives, the relay repacks the base result into the operation's own event args and raises its
 * Completed event only if a handler is attached. Parameters ending in Specified are never written
 * as elements themselves; they decide whether the optional value next to them is sent.
 */
using System.CodeDom.Compiler;
using System.Xml.Serialization;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.ComponentModel;
using System.Xml.Schema;

namespace IXRIRIO.View4.AutoTestAddOn.JamaWebReference1 {
    public partial class ContourSoapServiceV3 : SoapHttpClientProtocol {

        /// <remarks/>
        [SoapDocumentMethodAttribute("getAvailableWorkflowTransitions", RequestNamespace="http://v3.ws.contour.jamasoftware.com/", ResponseNamespace="http://v3.ws.contour.jamasoftware.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public wsWorkflowTransition[] getAvailableWorkflowTransitions([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] wsAuth token, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] int documentId, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] [System.Xml.Serialization.XmlIgnoreAttribute()] bool documentIdSpecified) {
            // Invoke looks up this method's SOAP attributes by the operation name and maps the
            // array to the declared parameters by position, so the names and order here must match
            // the signature. With documentId 42 and documentIdSpecified false, the request carries
            // no documentId element at all. A SOAP fault returned by the server is thrown out of
            // Invoke as an exception.
            object[] results = this.Invoke("getAvailableWorkflowTransitions", new object[] {
                        token,
                        documentId,
                        documentIdSpecified});
            // Slot 0 holds the deserialized return element, and the cast relies on the response
            // matching the declared array type.
            return ((wsWorkflowTransition[])(results[0]));
        }

        /// <remarks/>
        public void getAvailableWorkflowTransitionsAsync(wsAuth token, int documentId, bool documentIdSpecified) {
            // Forwards a null userState, so the handler cannot tell this call apart from other
            // pending calls of the same operation.
            this.getAvailableWorkflowTransitionsAsync(token, documentId, documentIdSpecified, null);
        }

        /// <remarks/>
        public void getAvailableWorkflowTransitionsAsync(wsAuth token, int documentId, bool documentIdSpecified, object userState) {
            // The callback delegate is built on the first async call and kept in the field, so
            // later calls on this proxy instance reuse the same object.
            if ((this.getAvailableWorkflowTransitionsOperationCompleted == null)) {
                // The delegate targets the relay below. InvokeAsync posts it through the
                // synchronization context captured when the call started, so a call made on a UI
                // thread completes back on that thread.
                this.getAvailableWorkflowTransitionsOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetAvailableWorkflowTransitionsOperationCompleted);
            }
            // Uses the same operation name as the blocking method, so that method's attributes
            // also drive serialization here. The call returns at once, and the result arrives only
            // through the relay.
            this.InvokeAsync("getAvailableWorkflowTransitions", new object[] {
                        token,
                        documentId,
                        documentIdSpecified}, this.getAvailableWorkflowTransitionsOperationCompleted, userState);
        }

        /// <summary>
        /// Receives the base class's completion arguments and converts them into args specific to
        /// this operation for the public event.
        /// </summary>
        private void OngetAvailableWorkflowTransitionsOperationCompleted(object arg) {
            // If no handler is subscribed, the reply, including any Error, goes unobserved. The
            // handler must therefore be attached before the reply can arrive, which in practice
            // means before calling the Async method.
            if ((this.getAvailableWorkflowTransitionsCompleted != null)) {
                // The base InvokeAsync passes an InvokeCompletedEventArgs to this callback, so the
                // cast from object matches what arrives.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Results is the same kind of object array that the blocking form reads. Error and
                // Cancelled report failure or cancellation, and UserState returns whatever token
                // was passed to the Async overload.
                this.getAvailableWorkflowTransitionsCompleted(this, new getAvailableWorkflowTransitionsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [SoapDocumentMethodAttribute("getDocumentTypeFields", RequestNamespace="http://v3.ws.contour.jamasoftware.com/", ResponseNamespace="http://v3.ws.contour.jamasoftware.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public wsField[] getDocumentTypeFields([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] wsAuth token, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] long documentTypeId, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] [System.Xml.Serialization.XmlIgnoreAttribute()] bool documentTypeIdSpecified) {
            // Same positional rule as above, but the id is a long. A documentTypeIdSpecified of
            // false omits the element, which is not the same as sending 0: documentTypeId 0 with
            // the flag true sends an explicit zero.
            object[] results = this.Invoke("getDocumentTypeFields", new object[] {
                        token,
                        documentTypeId,
                        documentTypeIdSpecified});
            // Slot 0 carries the field array that was read from the response's return element.
            return ((wsField[])(results[0]));
        }

        /// <remarks/>
        public void getDocumentTypeFieldsAsync(wsAuth token, long documentTypeId, bool documentTypeIdSpecified) {
            // Convenience overload that passes a null userState through to the full overload.
            this.getDocumentTypeFieldsAsync(token, documentTypeId, documentTypeIdSpecified, null);
        }

        /// <remarks/>
        public void getDocumentTypeFieldsAsync(wsAuth token, long documentTypeId, bool documentTypeIdSpecified, object userState) {
            // The callback is created only once per proxy instance and reused on every later async
            // call.
            if ((this.getDocumentTypeFieldsOperationCompleted == null)) {
                // Binds the shared callback to this operation's relay, which raises
                // getDocumentTypeFieldsCompleted.
                this.getDocumentTypeFieldsOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetDocumentTypeFieldsOperationCompleted);
            }
            // Returns without waiting, and the outcome is reported only through
            // getDocumentTypeFieldsCompleted.
            this.InvokeAsync("getDocumentTypeFields", new object[] {
                        token,
                        documentTypeId,
                        documentTypeIdSpecified}, this.getDocumentTypeFieldsOperationCompleted, userState);
        }

        /// <summary>
        /// Runs on the captured context once the request finishes, whether it succeeded, failed or
        /// was cancelled.
        /// </summary>
        private void OngetDocumentTypeFieldsOperationCompleted(object arg) {
            // No subscriber means the fields array and any error are discarded.
            if ((this.getDocumentTypeFieldsCompleted != null)) {
                // Narrows the untyped callback argument to the base completion type so its
                // Results, Error, Cancelled and UserState can be read.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps the raw results for getDocumentTypeFieldsCompleted subscribers, keeping
                // the caller's token unchanged.
                this.getDocumentTypeFieldsCompleted(this, new getDocumentTypeFieldsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [SoapDocumentMethodAttribute("addOrganization", RequestNamespace="http://v3.ws.contour.jamasoftware.com/", ResponseNamespace="http://v3.ws.contour.jamasoftware.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void addOrganization([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] wsAuth token, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] wsOrganization organization) {
            // No return element is declared, so the result array is discarded. The call still
            // blocks until the reply arrives, and a fault still throws. The organization object is
            // serialized as a single element under the request wrapper.
            this.Invoke("addOrganization", new object[] {
                        token,
                        organization});
        }

        /// <remarks/>
        public void addOrganizationAsync(wsAuth token, wsOrganization organization) {
            // Delegates with a null token, which is enough when only one addOrganization call is
            // outstanding at a time.
            this.addOrganizationAsync(token, organization, null);
        }

        /// <remarks/>
        public void addOrganizationAsync(wsAuth token, wsOrganization organization, object userState) {
            // Lazy, one-time creation of this operation's completion delegate.
            if ((this.addOrganizationOperationCompleted == null)) {
                // Points the delegate at the relay that raises addOrganizationCompleted.
                this.addOrganizationOperationCompleted = new System.Threading.SendOrPostCallback(this.OnaddOrganizationOperationCompleted);
            }
            // Sends the token and organization with the same element mapping as the blocking call,
            // and does not wait for the reply.
            this.InvokeAsync("addOrganization", new object[] {
                        token,
                        organization}, this.addOrganizationOperationCompleted, userState);
        }

        /// <summary>
        /// Relay for addOrganization, invoked after the asynchronous request ends.
        /// </summary>
        private void OnaddOrganizationOperationCompleted(object arg) {
            // Skips the event when nothing is subscribed, so a failed add is then never reported.
            if ((this.addOrganizationCompleted != null)) {
                // Extracts the base completion data so the outcome can be inspected.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Plain AsyncCompletedEventArgs is used because the operation returns nothing.
                // Results is not passed on; only Error, Cancelled and UserState are.
                this.addOrganizationCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [SoapDocumentMethodAttribute("deleteOrganization", RequestNamespace="http://v3.ws.contour.jamasoftware.com/", ResponseNamespace="http://v3.ws.contour.jamasoftware.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void deleteOrganization([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] wsAuth token, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] long organizationId, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] [System.Xml.Serialization.XmlIgnoreAttribute()] bool organizationIdSpecified, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] out bool @return, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] [System.Xml.Serialization.XmlIgnoreAttribute()] out bool returnSpecified) {
            // Only the three inputs go into the array. Out parameters are never sent; they come
            // back appended to the result array instead.
            object[] results = this.Invoke("deleteOrganization", new object[] {
                        token,
                        organizationId,
                        organizationIdSpecified});
            // Slot 0 maps the response's return element onto the out parameter @return.
            @return = ((bool)(results[0]));
            // Slot 1 tells whether that element was present. A false @return with returnSpecified
            // false means no value came back, while the same false with returnSpecified true is an
            // explicit false from the server.
            returnSpecified = ((bool)(results[1]));
        }

        /// <remarks/>
        public void deleteOrganizationAsync(wsAuth token, long organizationId, bool organizationIdSpecified) {
            // Null-token overload that forwards to the full deleteOrganizationAsync.
            this.deleteOrganizationAsync(token, organizationId, organizationIdSpecified, null);
        }

        /// <remarks/>
        public void deleteOrganizationAsync(wsAuth token, long organizationId, bool organizationIdSpecified, object userState) {
            // Creates the delegate only if none is cached yet.
            if ((this.deleteOrganizationOperationCompleted == null)) {
                // Binds to the relay that raises deleteOrganizationCompleted.
                this.deleteOrganizationOperationCompleted = new System.Threading.SendOrPostCallback(this.OndeleteOrganizationOperationCompleted);
            }
            // Sends the same id and flag as the blocking form. The out values that form returns
            // reach async callers only through the completion args.
            this.InvokeAsync("deleteOrganization", new object[] {
                        token,
                        organizationId,
                        organizationIdSpecified}, this.deleteOrganizationOperationCompleted, userState);
        }

        /// <summary>
        /// Relay for deleteOrganization that turns the base completion into the operation's event.
        /// </summary>
        private void OndeleteOrganizationOperationCompleted(object arg) {
            // Without a subscriber, the success flag and any error are lost.
            if ((this.deleteOrganizationCompleted != null)) {
                // Casts to the base type to reach the raw results array, which holds the same two
                // slots as the blocking call.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // These args are the only way async callers see both boolean results, because the
                // Async method itself has no out parameters.
                this.deleteOrganizationCompleted(this, new deleteOrganizationCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [SoapDocumentMethodAttribute("deactivateItem", RequestNamespace="http://v3.ws.contour.jamasoftware.com/", ResponseNamespace="http://v3.ws.contour.jamasoftware.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void deactivateItem([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] wsAuth token, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] long itemId, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] [System.Xml.Serialization.XmlIgnoreAttribute()] bool itemIdSpecified, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] out bool @return, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] [System.Xml.Serialization.XmlIgnoreAttribute()] out bool returnSpecified) {
            // Same shape as deleteOrganization: an id and its flag go in, two booleans come out.
            // Setting itemIdSpecified to false sends the request without any itemId element.
            object[] results = this.Invoke("deactivateItem", new object[] {
                        token,
                        itemId,
                        itemIdSpecified});
            // The server's boolean answer is read from the first result slot.
            @return = ((bool)(results[0]));
            // The second slot tells an absent return element apart from a genuine false.
            returnSpecified = ((bool)(results[1]));
        }

        /// <remarks/>
        public void deactivateItemAsync(wsAuth token, long itemId, bool itemIdSpecified) {
            // Forwards with a null userState.
            this.deactivateItemAsync(token, itemId, itemIdSpecified, null);
        }

        /// <remarks/>
        public void deactivateItemAsync(wsAuth token, long itemId, bool itemIdSpecified, object userState) {
            // One-time lazy setup of the deactivateItem completion callback.
            if ((this.deactivateItemOperationCompleted == null)) {
                // Binds to the relay that raises deactivateItemCompleted.
                this.deactivateItemOperationCompleted = new System.Threading.SendOrPostCallback(this.OndeactivateItemOperationCompleted);
            }
            // Queues the request and returns. Concurrent calls need distinct userState values if
            // the handler must tell their replies apart.
            this.InvokeAsync("deactivateItem", new object[] {
                        token,
                        itemId,
                        itemIdSpecified}, this.deactivateItemOperationCompleted, userState);
        }

        /// <summary>
        /// Relay for deactivateItem completions.
        /// </summary>
        private void OndeactivateItemOperationCompleted(object arg) {
            // Guards the raise, so a reply with no handler is dropped.
            if ((this.deactivateItemCompleted != null)) {
                // Converts the untyped argument before its fields are read.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Passes the raw results through, so subscribers receive both the return value and
                // its presence flag.
                this.deactivateItemCompleted(this, new deactivateItemCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [SoapDocumentMethodAttribute("addPropertyEntry", RequestNamespace="http://v3.ws.contour.jamasoftware.com/", ResponseNamespace="http://v3.ws.contour.jamasoftware.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public wsPropertyEntry addPropertyEntry([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] wsAuth token, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] wsPropertyEntry propertyEntry) {
            // The whole entry travels as one element. No id flag is needed because the object
            // itself carries its values.
            object[] results = this.Invoke("addPropertyEntry", new object[] {
                        token,
                        propertyEntry});
            // Returns a newly deserialized object built from the reply rather than the instance
            // passed in, so any value the server set appears only on the returned object.
            return ((wsPropertyEntry)(results[0]));
        }

        /// <remarks/>
        public void addPropertyEntryAsync(wsAuth token, wsPropertyEntry propertyEntry) {
            // Null-token overload.
            this.addPropertyEntryAsync(token, propertyEntry, null);
        }

        /// <remarks/>
        public void addPropertyEntryAsync(wsAuth token, wsPropertyEntry propertyEntry, object userState) {
            // The delegate is cached after the first use.
            if ((this.addPropertyEntryOperationCompleted == null)) {
                // Routes completion to the relay that raises addPropertyEntryCompleted.
                this.addPropertyEntryOperationCompleted = new System.Threading.SendOrPostCallback(this.OnaddPropertyEntryOperationCompleted);
            }
            // Queues the same two arguments as the blocking call.
            this.InvokeAsync("addPropertyEntry", new object[] {
                        token,
                        propertyEntry}, this.addPropertyEntryOperationCompleted, userState);
        }

        /// <summary>
        /// Relay for addPropertyEntry.
        /// </summary>
        private void OnaddPropertyEntryOperationCompleted(object arg) {
            // Raises nothing when no handler is attached.
            if ((this.addPropertyEntryCompleted != null)) {
                // Reads the base completion data from the callback argument.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Subscribers get the raw results, whose first slot is the entry sent back by the
                // server.
                this.addPropertyEntryCompleted(this, new addPropertyEntryCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [SoapDocumentMethodAttribute("removeAttachmentFromItem", RequestNamespace="http://v3.ws.contour.jamasoftware.com/", ResponseNamespace="http://v3.ws.contour.jamasoftware.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void removeAttachmentFromItem([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] wsAuth token, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] long attachmentDocId, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] [System.Xml.Serialization.XmlIgnoreAttribute()] bool attachmentDocIdSpecified, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] long itemId, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] [System.Xml.Serialization.XmlIgnoreAttribute()] bool itemIdSpecified, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] out bool @return, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] [System.Xml.Serialization.XmlIgnoreAttribute()] out bool returnSpecified) {
            // Five inputs in declared order, with the attachment id and the item id each paired
            // with its own flag, so either can be left out independently. Swapping the two longs
            // in this array would still compile, but the item id would then be sent as
            // attachmentDocId.
            object[] results = this.Invoke("removeAttachmentFromItem", new object[] {
                        token,
                        attachmentDocId,
                        attachmentDocIdSpecified,
                        itemId,
                        itemIdSpecified});
            // The boolean outcome comes from the return element in slot 0.
            @return = ((bool)(results[0]));
            // Slot 1 records whether the return element was actually in the response.
            returnSpecified = ((bool)(results[1]));
        }

        /// <remarks/>
        public void removeAttachmentFromItemAsync(wsAuth token, long attachmentDocId, bool attachmentDocIdSpecified, long itemId, bool itemIdSpecified) {
            // Forwards all five inputs with a null userState.
            this.removeAttachmentFromItemAsync(token, attachmentDocId, attachmentDocIdSpecified, itemId, itemIdSpecified, null);
        }

        /// <remarks/>
        public void removeAttachmentFromItemAsync(wsAuth token, long attachmentDocId, bool attachmentDocIdSpecified, long itemId, bool itemIdSpecified, object userState) {
            // Builds the completion delegate only on first use.
            if ((this.removeAttachmentFromItemOperationCompleted == null)) {
                // Targets the relay that raises removeAttachmentFromItemCompleted.
                this.removeAttachmentFromItemOperationCompleted = new System.Threading.SendOrPostCallback(this.OnremoveAttachmentFromItemOperationCompleted);
            }
            // The array order must match the blocking form exactly, because both are mapped
            // through the same method metadata.
            this.InvokeAsync("removeAttachmentFromItem", new object[] {
                        token,
                        attachmentDocId,
                        attachmentDocIdSpecified,
                        itemId,
                        itemIdSpecified}, this.removeAttachmentFromItemOperationCompleted, userState);
        }

        /// <summary>
        /// Relay for removeAttachmentFromItem.
        /// </summary>
        private void OnremoveAttachmentFromItemOperationCompleted(object arg) {
            // Drops the completion when there are no listeners.
            if ((this.removeAttachmentFromItemCompleted != null)) {
                // Casts the callback argument to the base completion arguments.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Forwards the results array, so the handler sees both the outcome and its
                // presence flag.
                this.removeAttachmentFromItemCompleted(this, new removeAttachmentFromItemCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [SoapDocumentMethodAttribute("addItems", RequestNamespace="http://v3.ws.contour.jamasoftware.com/", ResponseNamespace="http://v3.ws.contour.jamasoftware.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public wsItem[] addItems([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] wsAuth token, [System.Xml.Serialization.XmlElementAttribute("items", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] wsItem[] items) {
            // Each entry of items is written as its own items element directly under the request
            // wrapper. Three items produce three sibling items elements, and an empty array
            // produces none.
            object[] results = this.Invoke("addItems", new object[] {
                        token,
                        items});
            // The returned array is built from the repeated return elements and contains new
            // objects, separate from the ones that were sent.
            return ((wsItem[])(results[0]));
        }

        /// <remarks/>
        public void addItemsAsync(wsAuth token, wsItem[] items) {
            // Null-token overload for addItems.
            this.addItemsAsync(token, items, null);
        }

        /// <remarks/>
        public void addItemsAsync(wsAuth token, wsItem[] items, object userState) {
            // One-time lazy creation of the callback.
            if ((this.addItemsOperationCompleted == null)) {
                // Binds to the relay that raises addItemsCompleted.
                this.addItemsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnaddItemsOperationCompleted);
            }
            // Sends the whole batch in one request and returns immediately.
            this.InvokeAsync("addItems", new object[] {
                        token,
                        items}, this.addItemsOperationCompleted, userState);
        }

        /// <summary>
        /// Relay for addItems.
        /// </summary>
        private void OnaddItemsOperationCompleted(object arg) {
            // Without a handler, the created items and any error are not reported.
            if ((this.addItemsCompleted != null)) {
                // Obtains the base completion data from the untyped argument.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Passes the raw results and the caller token to addItemsCompleted subscribers.
                this.addItemsCompleted(this, new addItemsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [SoapDocumentMethodAttribute("getSubscribersToAnItem", RequestNamespace="http://v3.ws.contour.jamasoftware.com/", ResponseNamespace="http://v3.ws.contour.jamasoftware.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public wsUser[] getSubscribersToAnItem([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] wsAuth token, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] long itemId, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] [System.Xml.Serialization.XmlIgnoreAttribute()] bool itemIdSpecified) {
            // Sends one item id, which is omitted when itemIdSpecified is false.
            object[] results = this.Invoke("getSubscribersToAnItem", new object[] {
                        token,
                        itemId,
                        itemIdSpecified});
            // Slot 0 is the user array deserialized from the return elements.
            return ((wsUser[])(results[0]));
        }

        /// <remarks/>
        public void getSubscribersToAnItemAsync(wsAuth token, long itemId, bool itemIdSpecified) {
            // Forwards with no user token.
            this.getSubscribersToAnItemAsync(token, itemId, itemIdSpecified, null);
        }

        /// <remarks/>
        public void getSubscribersToAnItemAsync(wsAuth token, long itemId, bool itemIdSpecified, object userState) {
            // The callback is cached in the field after the first async call.
            if ((this.getSubscribersToAnItemOperationCompleted == null)) {
                // Targets the relay that raises getSubscribersToAnItemCompleted.
                this.getSubscribersToAnItemOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetSubscribersToAnItemOperationCompleted);
            }
            // Queues the lookup and returns before the reply.
            this.InvokeAsync("getSubscribersToAnItem", new object[] {
                        token,
                        itemId,
                        itemIdSpecified}, this.getSubscribersToAnItemOperationCompleted, userState);
        }

        /// <summary>
        /// Relay for getSubscribersToAnItem.
        /// </summary>
        private void OngetSubscribersToAnItemOperationCompleted(object arg) {
            // The event is raised only when someone is listening.
            if ((this.getSubscribersToAnItemCompleted != null)) {
                // Casts to the base args that carry Results and Error.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps the results so that handlers can read the user array.
                this.getSubscribersToAnItemCompleted(this, new getSubscribersToAnItemCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [SoapDocumentMethodAttribute("getItemsFromTextSearch", RequestNamespace="http://v3.ws.contour.jamasoftware.com/", ResponseNamespace="http://v3.ws.contour.jamasoftware.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public wsItem[] getItemsFromTextSearch([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] wsAuth token, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string searchTerms, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] int start, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] [System.Xml.Serialization.XmlIgnoreAttribute()] bool startSpecified, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] int count, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] [System.Xml.Serialization.XmlIgnoreAttribute()] bool countSpecified) {
            // searchTerms has no flag; as a reference type, a null string is simply left out by
            // the serializer. start and count each depend on their own flag: with start 0,
            // startSpecified true, count 25 and countSpecified false, only start goes out
            // alongside the terms.
            object[] results = this.Invoke("getItemsFromTextSearch", new object[] {
                        token,
                        searchTerms,
                        start,
                        startSpecified,
                        count,
                        countSpecified});
            // Slot 0 is the matching item array taken from the reply.
            return ((wsItem[])(results[0]));
        }

        /// <remarks/>
        public void getItemsFromTextSearchAsync(wsAuth token, string searchTerms, int start, bool startSpecified, int count, bool countSpecified) {
            // Forwards all six inputs with a null userState.
            this.getItemsFromTextSearchAsync(token, searchTerms, start, startSpecified, count, countSpecified, null);
        }

        /// <remarks/>
        public void getItemsFromTextSearchAsync(wsAuth token, string searchTerms, int start, bool startSpecified, int count, bool countSpecified, object userState) {
            // Lazily creates the completion delegate.
            if ((this.getItemsFromTextSearchOperationCompleted == null)) {
                // Binds to the relay that raises getItemsFromTextSearchCompleted.
                this.getItemsFromTextSearchOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetItemsFromTextSearchOperationCompleted);
            }
            // Order must match the signature: terms, start, its flag, count, its flag.
            this.InvokeAsync("getItemsFromTextSearch", new object[] {
                        token,
                        searchTerms,
                        start,
                        startSpecified,
                        count,
                        countSpecified}, this.getItemsFromTextSearchOperationCompleted, userState);
        }

        /// <summary>
        /// Relay for getItemsFromTextSearch.
        /// </summary>
        private void OngetItemsFromTextSearchOperationCompleted(object arg) {
            // A search result with no subscriber is discarded.
            if ((this.getItemsFromTextSearchCompleted != null)) {
                // Reads the base completion values.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Hands the raw results, error state and token to getItemsFromTextSearchCompleted
                // subscribers.
                this.getItemsFromTextSearchCompleted(this, new getItemsFromTextSearchCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [SoapDocumentMethodAttribute("getActivities", RequestNamespace="http://v3.ws.contour.jamasoftware.com/", ResponseNamespace="http://v3.ws.contour.jamasoftware.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public wsActivity[] getActivities([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] wsAuth token, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] long projectId, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] [System.Xml.Serialization.XmlIgnoreAttribute()] bool projectIdSpecified, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] int start, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] int count) {
            // Unlike the text search, start and count here have no flags and are always written,
            // even when they are 0. Only projectId can be left out, through projectIdSpecified.
            object[] results = this.Invoke("getActivities", new object[] {
                        token,
                        projectId,
                        projectIdSpecified,
                        start,
                        count});
            // Slot 0 holds the activity array from the reply.
            return ((wsActivity[])(results[0]));
        }

        /// <remarks/>
        public void getActivitiesAsync(wsAuth token, long projectId, bool projectIdSpecified, int start, int count) {
            // Forwards with a null userState.
            this.getActivitiesAsync(token, projectId, projectIdSpecified, start, count, null);
        }

        /// <remarks/>
        public void getActivitiesAsync(wsAuth token, long projectId, bool projectIdSpecified, int start, int count, object userState) {
            // The delegate is created once and then reused.
            if ((this.getActivitiesOperationCompleted == null)) {
                // Targets the relay that raises getActivitiesCompleted.
                this.getActivitiesOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetActivitiesOperationCompleted);
            }
            // Sends the same five values as the blocking form without waiting for the reply.
            this.InvokeAsync("getActivities", new object[] {
                        token,
                        projectId,
                        projectIdSpecified,
                        start,
                        count}, this.getActivitiesOperationCompleted, userState);
        }

        /// <summary>
        /// Relay for getActivities.
        /// </summary>
        private void OngetActivitiesOperationCompleted(object arg) {
            // Returns silently when nothing is subscribed.
            if ((this.getActivitiesCompleted != null)) {
                // Casts to the base completion arguments.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Exposes the activity results to subscribers through operation-specific args.
                this.getActivitiesCompleted(this, new getActivitiesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [SoapDocumentMethodAttribute("getRelease", RequestNamespace="http://v3.ws.contour.jamasoftware.com/", ResponseNamespace="http://v3.ws.contour.jamasoftware.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public wsRelease getRelease([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] wsAuth token, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] long releaseId, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] [System.Xml.Serialization.XmlIgnoreAttribute()] bool releaseIdSpecified) {
            // One release id is sent, and it is omitted entirely when releaseIdSpecified is false.
            object[] results = this.Invoke("getRelease", new object[] {
                        token,
                        releaseId,
                        releaseIdSpecified});
            // Casts slot 0 to a single release object rather than an array.
            return ((wsRelease)(results[0]));
        }

        /// <remarks/>
        public void getReleaseAsync(wsAuth token, long releaseId, bool releaseIdSpecified) {
            // Overload without a user token.
            this.getReleaseAsync(token, releaseId, releaseIdSpecified, null);
        }

        /// <remarks/>
        public void getReleaseAsync(wsAuth token, long releaseId, bool releaseIdSpecified, object userState) {
            // Creates the callback on first use only.
            if ((this.getReleaseOperationCompleted == null)) {
                // Binds to the relay that raises getReleaseCompleted.
                this.getReleaseOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetReleaseOperationCompleted);
            }
            // Queues the request and returns at once.
            this.InvokeAsync("getRelease", new object[] {
                        token,
                        releaseId,
                        releaseIdSpecified}, this.getReleaseOperationCompleted, userState);
        }

        /// <summary>
        /// Relay for getRelease.
        /// </summary>
        private void OngetReleaseOperationCompleted(object arg) {
            // No handler means no notification of the result or any error.
            if ((this.getReleaseCompleted != null)) {
                // Extracts the base completion data.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps the results for getReleaseCompleted subscribers.
                this.getReleaseCompleted(this, new getReleaseCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [SoapDocumentMethodAttribute("getOrganizations", RequestNamespace="http://v3.ws.contour.jamasoftware.com/", ResponseNamespace="http://v3.ws.contour.jamasoftware.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public wsOrganization[] getOrganizations([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] wsAuth token) {
            // The token is the only argument, so the array has a single slot.
            object[] results = this.Invoke("getOrganizations", new object[] {
                        token});
            // Slot 0 is the organization array from the return elements.
            return ((wsOrganization[])(results[0]));
        }

        /// <remarks/>
        public void getOrganizationsAsync(wsAuth token) {
            // Forwards the token with a null userState.
            this.getOrganizationsAsync(token, null);
        }

        /// <remarks/>
        public void getOrganizationsAsync(wsAuth token, object userState) {
            // Lazily caches the completion delegate.
            if ((this.getOrganizationsOperationCompleted == null)) {
                // Targets the relay that raises getOrganizationsCompleted.
                this.getOrganizationsOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetOrganizationsOperationCompleted);
            }
            // Sends only the token and returns before the reply arrives.
            this.InvokeAsync("getOrganizations", new object[] {
                        token}, this.getOrganizationsOperationCompleted, userState);
        }

        /// <summary>
        /// Relay for getOrganizations.
        /// </summary>
        private void OngetOrganizationsOperationCompleted(object arg) {
            // Skips the raise when there are no subscribers.
            if ((this.getOrganizationsCompleted != null)) {
                // Casts to the base completion arguments.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Passes the organization results and the caller token to handlers.
                this.getOrganizationsCompleted(this, new getOrganizationsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [SoapDocumentMethodAttribute("updateComment", RequestNamespace="http://v3.ws.contour.jamasoftware.com/", ResponseNamespace="http://v3.ws.contour.jamasoftware.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public wsComment updateComment([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] wsAuth token, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] wsComment comment) {
            // The whole comment object is sent as one element, with no separate id flag.
            object[] results = this.Invoke("updateComment", new object[] {
                        token,
                        comment});
            // The returned comment is a new object deserialized from the reply, not the instance
            // that was passed in.
            return ((wsComment)(results[0]));
        }

        /// <remarks/>
        public void updateCommentAsync(wsAuth token, wsComment comment) {
            // Null-token overload for updateComment.
            this.updateCommentAsync(token, comment, null);
        }

        /// <remarks/>
        public void updateCommentAsync(wsAuth token, wsComment comment, object userState) {
            // The callback is built once per proxy instance.
            if ((this.updateCommentOperationCompleted == null)) {
                // Binds to the relay that raises updateCommentCompleted.
                this.updateCommentOperationCompleted = new System.Threading.SendOrPostCallback(this.OnupdateCommentOperationCompleted);
            }
            // Queues the update and returns immediately.
            this.InvokeAsync("updateComment", new object[] {
                        token,
                        comment}, this.updateCommentOperationCompleted, userState);
        }

        /// <summary>
        /// Relay for updateComment.
        /// </summary>
        private void OnupdateCommentOperationCompleted(object arg) {
            // A completed update goes unreported when no handler is attached.
            if ((this.updateCommentCompleted != null)) {
                // Narrows the callback argument to the base completion type.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Forwards the results, whose first slot is the updated comment, along with the
                // error state and token.
                this.updateCommentCompleted(this, new updateCommentCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
    }
}
