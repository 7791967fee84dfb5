/*
 * Exposes a group of remote SOAP operations as typed methods on a SoapHttpClientProtocol client:
 * item field names, comments, property entries, releases, baselines, lookups, permissions,
 * relationship types and test runs. Operations come in up to three shapes. A blocking method
 * passes the operation name and an ordered object array to Invoke, then casts the returned object
 * array. An Async overload forwards a null userState, and a fuller Async overload lazily caches a
 * SendOrPostCallback and calls InvokeAsync. When a call finishes, the matching
 * On...OperationCompleted handler repacks InvokeCompletedEventArgs into a per-operation args type
 * and raises that operation's event, but only if someone subscribed.
 */
namespace IXRIRIO.View4.AutoTestAddOn.JamaWebReference1 {
    public partial class ContourSoapServiceV3 : System.Web.Services.Protocols.SoapHttpClientProtocol {

        /// <summary>
        /// Returns at once without waiting for the server. The outcome arrives later through
        /// getCurrentVersionForItemCompleted, and userState is handed back untouched in those event
        /// args so callers can tell overlapping calls apart.
        /// </summary>
        public void getCurrentVersionForItemAsync(wsAuth token, long itemId, bool itemIdSpecified, object userState) {
            // The delegate is created on first use and cached in the field, so every later call
            // reuses the same callback instead of allocating a new one.
            if ((this.getCurrentVersionForItemOperationCompleted == null)) {
                this.getCurrentVersionForItemOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetCurrentVersionForItemOperationCompleted);
            }
            // InvokeAsync finds the operation's serialization metadata by this name string, so the
            // array must list values in that operation's parameter order, including
            // itemIdSpecified. The caller's synchronization context is captured here, so the
            // completion is posted back to it, for example the UI thread that started the call.
            // The same userState can be given to the base CancelAsync to abandon this request.
            this.InvokeAsync("getCurrentVersionForItem", new object[] {
                        token,
                        itemId,
                        itemIdSpecified}, this.getCurrentVersionForItemOperationCompleted, userState);
        }
        
        /// <summary>
        /// Runs once for each finished getCurrentVersionForItem request, on the context captured
        /// when InvokeAsync was called.
        /// </summary>
        private void OngetCurrentVersionForItemOperationCompleted(object arg) {
            // With no subscriber, the result is dropped silently, and so is any error, so failures
            // of unobserved calls go unnoticed.
            if ((this.getCurrentVersionForItemCompleted != null)) {
                // The base class hands its SendOrPostCallback an InvokeCompletedEventArgs, so this
                // cast holds for every call started through the method above.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Results carries the deserialized response values. Error holds a SOAP fault or
                // transport failure instead of it being thrown on this thread, and Cancelled is
                // set when CancelAsync stopped the call.
                this.getCurrentVersionForItemCompleted(this, new getCurrentVersionForItemCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Wrapped literal document style puts the arguments as unqualified child elements inside a
        /// request element named getItemFieldNames. Because itemIdSpecified is marked XmlIgnore,
        /// XmlSerializer treats it as the presence switch for itemId: false means no itemId element
        /// is sent at all, whatever value itemId holds.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("getItemFieldNames", RequestNamespace="http://v3.ws.contour.jamasoftware.com/", ResponseNamespace="http://v3.ws.contour.jamasoftware.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string[] getItemFieldNames([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] wsAuth token, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] long itemId, [System.Xml.Serialization.XmlIgnoreAttribute()] [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] bool itemIdSpecified) {
            // Invoke blocks the calling thread until the response is parsed. A SOAP fault from the
            // server surfaces as a SoapException and a network problem as a WebException, both
            // thrown to the caller.
            object[] results = this.Invoke("getItemFieldNames", new object[] {
                        token,
                        itemId,
                        itemIdSpecified});
            // Index 0 of the results is the return element. If the response carries none, the
            // array may come back null, so callers should check for null as well as for an empty
            // array.
            return ((string[])(results[0]));
        }
        
        /// <summary>
        /// Shorthand that starts the same request with a null userState, for callers who never need
        /// to tell overlapping getItemFieldNames calls apart.
        /// </summary>
        public void getItemFieldNamesAsync(wsAuth token, long itemId, bool itemIdSpecified) {
            this.getItemFieldNamesAsync(token, itemId, itemIdSpecified, null);
        }
        
        /// <summary>
        /// Shares the asynchronous path of the other operations. Only the name string, the argument
        /// list and the cached callback field differ, so a change to the request shape must be made
        /// here and in the blocking method alike.
        /// </summary>
        public void getItemFieldNamesAsync(wsAuth token, long itemId, bool itemIdSpecified, object userState) {
            if ((this.getItemFieldNamesOperationCompleted == null)) {
                this.getItemFieldNamesOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetItemFieldNamesOperationCompleted);
            }
            // The array order mirrors the blocking method's parameters. Swapping itemId and
            // itemIdSpecified would break serialization, because the values are matched to
            // parameters by position.
            this.InvokeAsync("getItemFieldNames", new object[] {
                        token,
                        itemId,
                        itemIdSpecified}, this.getItemFieldNamesOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raised on the captured context once the getItemFieldNames request completes, fails or is
        /// cancelled.
        /// </summary>
        private void OngetItemFieldNamesOperationCompleted(object arg) {
            if ((this.getItemFieldNamesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The string array stays boxed inside Results; the typed args object is what gives
                // subscribers access to it.
                this.getItemFieldNamesCompleted(this, new getItemFieldNamesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("deletePropertyEntry", RequestNamespace="http://v3.ws.contour.jamasoftware.com/", ResponseNamespace="http://v3.ws.contour.jamasoftware.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void deletePropertyEntry([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] wsAuth token, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] wsPropertyEntry propertyEntry, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] out bool @return, [System.Xml.Serialization.XmlIgnoreAttribute()] [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] out bool returnSpecified) {
            // Only token and propertyEntry are sent; out parameters never appear in the request
            // array.
            object[] results = this.Invoke("deletePropertyEntry", new object[] {
                        token,
                        propertyEntry});
            // Invoke lists out values in results in declaration order, so index 0 holds @return
            // and index 1 holds returnSpecified. When returnSpecified comes back false, @return is
            // just the default false and is not an answer from the server.
            @return = ((bool)(results[0]));
            returnSpecified = ((bool)(results[1]));
        }
        
        /// <summary>
        /// Starts the deletion with a null userState; the boolean pair arrives later in
        /// deletePropertyEntryCompletedEventArgs instead of out parameters.
        /// </summary>
        public void deletePropertyEntryAsync(wsAuth token, wsPropertyEntry propertyEntry) {
            this.deletePropertyEntryAsync(token, propertyEntry, null);
        }
        
        /// <summary>
        /// Out parameters cannot exist on an asynchronous call, so this signature keeps only the
        /// two input values.
        /// </summary>
        public void deletePropertyEntryAsync(wsAuth token, wsPropertyEntry propertyEntry, object userState) {
            if ((this.deletePropertyEntryOperationCompleted == null)) {
                this.deletePropertyEntryOperationCompleted = new System.Threading.SendOrPostCallback(this.OndeletePropertyEntryOperationCompleted);
            }
            // The same two-element array as the blocking call. The response values are parsed
            // later and delivered through the completion handler.
            this.InvokeAsync("deletePropertyEntry", new object[] {
                        token,
                        propertyEntry}, this.deletePropertyEntryOperationCompleted, userState);
        }
        
        /// <summary>
        /// Relays the finished deletion to deletePropertyEntryCompleted, or drops it when no
        /// subscriber is attached.
        /// </summary>
        private void OndeletePropertyEntryOperationCompleted(object arg) {
            if ((this.deletePropertyEntryCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Results here holds the @return and returnSpecified pair in that order, exactly
                // as the blocking call unpacks them.
                this.deletePropertyEntryCompleted(this, new deletePropertyEntryCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// commentToReplyTo has no Specified companion, so it is always serialized, even when it is
        /// 0. The reply comment object comes back from the response's return element.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("replyToComment", RequestNamespace="http://v3.ws.contour.jamasoftware.com/", ResponseNamespace="http://v3.ws.contour.jamasoftware.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public wsComment replyToComment([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] wsAuth token, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string commentText, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] long commentToReplyTo) {
            // commentText is sent as given. An empty string still produces an element, while its
            // presence or absence for null is left to XmlSerializer's default handling.
            object[] results = this.Invoke("replyToComment", new object[] {
                        token,
                        commentText,
                        commentToReplyTo});
            // The cast assumes the return element deserializes as wsComment. A missing element
            // yields null rather than an exception.
            return ((wsComment)(results[0]));
        }
        
        /// <summary>
        /// Fire-and-forget form of the reply. The created comment is only reachable through
        /// replyToCommentCompleted.
        /// </summary>
        public void replyToCommentAsync(wsAuth token, string commentText, long commentToReplyTo) {
            this.replyToCommentAsync(token, commentText, commentToReplyTo, null);
        }
        
        /// <summary>
        /// The first call creates and caches the callback. Later calls, even overlapping ones,
        /// reuse it, and userState keeps their results apart.
        /// </summary>
        public void replyToCommentAsync(wsAuth token, string commentText, long commentToReplyTo, object userState) {
            if ((this.replyToCommentOperationCompleted == null)) {
                this.replyToCommentOperationCompleted = new System.Threading.SendOrPostCallback(this.OnreplyToCommentOperationCompleted);
            }
            this.InvokeAsync("replyToComment", new object[] {
                        token,
                        commentText,
                        commentToReplyTo}, this.replyToCommentOperationCompleted, userState);
        }
        
        /// <summary>
        /// Forwards the reply outcome, including any fault in Error, to subscribers of
        /// replyToCommentCompleted.
        /// </summary>
        private void OnreplyToCommentOperationCompleted(object arg) {
            if ((this.replyToCommentCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.replyToCommentCompleted(this, new replyToCommentCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Each id has its own presence flag. For example, releaseId=12 with
        /// releaseIdSpecified=true and swapReleaseId=0 with swapReleaseIdSpecified=false sends only
        /// releaseId 12, and swapReleaseId is left out of the request entirely.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("deleteRelease", RequestNamespace="http://v3.ws.contour.jamasoftware.com/", ResponseNamespace="http://v3.ws.contour.jamasoftware.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void deleteRelease([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] wsAuth token, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] long releaseId, [System.Xml.Serialization.XmlIgnoreAttribute()] [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] bool releaseIdSpecified, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] long swapReleaseId, [System.Xml.Serialization.XmlIgnoreAttribute()] [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] bool swapReleaseIdSpecified, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] out bool @return, [System.Xml.Serialization.XmlIgnoreAttribute()] [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] out bool returnSpecified) {
            // All five values go into the array, but the two flags only steer XmlSerializer and
            // never appear as elements in the message.
            object[] results = this.Invoke("deleteRelease", new object[] {
                        token,
                        releaseId,
                        releaseIdSpecified,
                        swapReleaseId,
                        swapReleaseIdSpecified});
            // Same out pairing as the other boolean operations: index 0 is the answer and index 1
            // says whether it was present.
            @return = ((bool)(results[0]));
            returnSpecified = ((bool)(results[1]));
        }
        
        /// <summary>
        /// Passes null as userState; the boolean result pair is delivered later through
        /// deleteReleaseCompleted.
        /// </summary>
        public void deleteReleaseAsync(wsAuth token, long releaseId, bool releaseIdSpecified, long swapReleaseId, bool swapReleaseIdSpecified) {
            this.deleteReleaseAsync(token, releaseId, releaseIdSpecified, swapReleaseId, swapReleaseIdSpecified, null);
        }
        
        /// <summary>
        /// Keeps the same presence-flag rules as the blocking call, so a false flag drops the
        /// matching id from the asynchronous request as well.
        /// </summary>
        public void deleteReleaseAsync(wsAuth token, long releaseId, bool releaseIdSpecified, long swapReleaseId, bool swapReleaseIdSpecified, object userState) {
            if ((this.deleteReleaseOperationCompleted == null)) {
                this.deleteReleaseOperationCompleted = new System.Threading.SendOrPostCallback(this.OndeleteReleaseOperationCompleted);
            }
            this.InvokeAsync("deleteRelease", new object[] {
                        token,
                        releaseId,
                        releaseIdSpecified,
                        swapReleaseId,
                        swapReleaseIdSpecified}, this.deleteReleaseOperationCompleted, userState);
        }
        
        /// <summary>
        /// Surfaces the finished release deletion. Without a subscriber, neither the result nor a
        /// failure is reported anywhere.
        /// </summary>
        private void OndeleteReleaseOperationCompleted(object arg) {
            if ((this.deleteReleaseCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.deleteReleaseCompleted(this, new deleteReleaseCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// The request carries three independent optional numbers. With baselineId=7, start=100,
        /// count=50 and all flags true, the request carries 7, 100 and 50. Setting
        /// countSpecified=false leaves count out, and the server's own handling of a missing count
        /// applies.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("getItemsForBaseline", RequestNamespace="http://v3.ws.contour.jamasoftware.com/", ResponseNamespace="http://v3.ws.contour.jamasoftware.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public wsItem[] getItemsForBaseline([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] wsAuth token, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] long baselineId, [System.Xml.Serialization.XmlIgnoreAttribute()] [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] bool baselineIdSpecified, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] int start, [System.Xml.Serialization.XmlIgnoreAttribute()] [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] bool startSpecified, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] int count, [System.Xml.Serialization.XmlIgnoreAttribute()] [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] bool countSpecified) {
            // Seven arguments in parameter order. Reordering start and count here would silently
            // swap their meaning in the request, because both are ints.
            object[] results = this.Invoke("getItemsForBaseline", new object[] {
                        token,
                        baselineId,
                        baselineIdSpecified,
                        start,
                        startSpecified,
                        count,
                        countSpecified});
            // The item array as returned. Callers fetching further results advance start
            // themselves; nothing here loops over pages.
            return ((wsItem[])(results[0]));
        }
        
        /// <summary>
        /// Convenience overload with a null userState. Overlapping page requests then cannot be
        /// told apart in the completion event.
        /// </summary>
        public void getItemsForBaselineAsync(wsAuth token, long baselineId, bool baselineIdSpecified, int start, bool startSpecified, int count, bool countSpecified) {
            this.getItemsForBaselineAsync(token, baselineId, baselineIdSpecified, start, startSpecified, count, countSpecified, null);
        }
        
        /// <summary>
        /// Passing a distinct userState per page, such as the start offset, lets the completion
        /// handler tell which page returned.
        /// </summary>
        public void getItemsForBaselineAsync(wsAuth token, long baselineId, bool baselineIdSpecified, int start, bool startSpecified, int count, bool countSpecified, object userState) {
            if ((this.getItemsForBaselineOperationCompleted == null)) {
                this.getItemsForBaselineOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetItemsForBaselineOperationCompleted);
            }
            this.InvokeAsync("getItemsForBaseline", new object[] {
                        token,
                        baselineId,
                        baselineIdSpecified,
                        start,
                        startSpecified,
                        count,
                        countSpecified}, this.getItemsForBaselineOperationCompleted, userState);
        }
        
        /// <summary>
        /// Delivers one page of baseline items per completed request to
        /// getItemsForBaselineCompleted subscribers.
        /// </summary>
        private void OngetItemsForBaselineOperationCompleted(object arg) {
            if ((this.getItemsForBaselineCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getItemsForBaselineCompleted(this, new getItemsForBaselineCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("deactivateLookup", RequestNamespace="http://v3.ws.contour.jamasoftware.com/", ResponseNamespace="http://v3.ws.contour.jamasoftware.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void deactivateLookup([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] wsAuth token, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] wsLookup lookuptoDeactivate, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] wsLookup replacementLookup, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] out bool @return, [System.Xml.Serialization.XmlIgnoreAttribute()] [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] out bool returnSpecified) {
            // The array order decides which lookup is deactivated and which one replaces it.
            // Swapping the two elements reverses the operation.
            object[] results = this.Invoke("deactivateLookup", new object[] {
                        token,
                        lookuptoDeactivate,
                        replacementLookup});
            // Read @return only when returnSpecified is true; otherwise it is just the default
            // false.
            @return = ((bool)(results[0]));
            returnSpecified = ((bool)(results[1]));
        }
        
        /// <summary>
        /// Null-userState form; the result pair arrives through deactivateLookupCompleted.
        /// </summary>
        public void deactivateLookupAsync(wsAuth token, wsLookup lookuptoDeactivate, wsLookup replacementLookup) {
            this.deactivateLookupAsync(token, lookuptoDeactivate, replacementLookup, null);
        }
        
        /// <summary>
        /// Identical two-lookup payload to the blocking call, sent without waiting for the server.
        /// </summary>
        public void deactivateLookupAsync(wsAuth token, wsLookup lookuptoDeactivate, wsLookup replacementLookup, object userState) {
            if ((this.deactivateLookupOperationCompleted == null)) {
                this.deactivateLookupOperationCompleted = new System.Threading.SendOrPostCallback(this.OndeactivateLookupOperationCompleted);
            }
            this.InvokeAsync("deactivateLookup", new object[] {
                        token,
                        lookuptoDeactivate,
                        replacementLookup}, this.deactivateLookupOperationCompleted, userState);
        }
        
        /// <summary>
        /// Hands the deactivation outcome to subscribers on the captured context.
        /// </summary>
        private void OndeactivateLookupOperationCompleted(object arg) {
            if ((this.deactivateLookupCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.deactivateLookupCompleted(this, new deactivateLookupCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Asks the server for the items related upstream of itemId. itemIdSpecified=false omits
        /// the id from the request.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("getUpstreamRelated", RequestNamespace="http://v3.ws.contour.jamasoftware.com/", ResponseNamespace="http://v3.ws.contour.jamasoftware.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public wsItem[] getUpstreamRelated([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] wsAuth token, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] long itemId, [System.Xml.Serialization.XmlIgnoreAttribute()] [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] bool itemIdSpecified) {
            object[] results = this.Invoke("getUpstreamRelated", new object[] {
                        token,
                        itemId,
                        itemIdSpecified});
            // The array may be empty or, when the response lacks a return element, null.
            return ((wsItem[])(results[0]));
        }
        
        /// <summary>
        /// Null-userState form of the upstream lookup.
        /// </summary>
        public void getUpstreamRelatedAsync(wsAuth token, long itemId, bool itemIdSpecified) {
            this.getUpstreamRelatedAsync(token, itemId, itemIdSpecified, null);
        }
        
        /// <summary>
        /// Caches its own callback field, separate from the other operations, so completions are
        /// never routed to the wrong event.
        /// </summary>
        public void getUpstreamRelatedAsync(wsAuth token, long itemId, bool itemIdSpecified, object userState) {
            if ((this.getUpstreamRelatedOperationCompleted == null)) {
                this.getUpstreamRelatedOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetUpstreamRelatedOperationCompleted);
            }
            this.InvokeAsync("getUpstreamRelated", new object[] {
                        token,
                        itemId,
                        itemIdSpecified}, this.getUpstreamRelatedOperationCompleted, userState);
        }
        
        /// <summary>
        /// Delivers the upstream item array to getUpstreamRelatedCompleted subscribers.
        /// </summary>
        private void OngetUpstreamRelatedOperationCompleted(object arg) {
            if ((this.getUpstreamRelatedCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getUpstreamRelatedCompleted(this, new getUpstreamRelatedCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Sends the whole wsProject object, serialized with all its members, rather than just an
        /// id. The project must therefore be populated with whatever the server uses to identify
        /// it.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("getReleases", RequestNamespace="http://v3.ws.contour.jamasoftware.com/", ResponseNamespace="http://v3.ws.contour.jamasoftware.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public wsRelease[] getReleases([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] wsAuth token, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] wsProject project) {
            object[] results = this.Invoke("getReleases", new object[] {
                        token,
                        project});
            // The release array from the return element; it may be null when the response carries
            // none.
            return ((wsRelease[])(results[0]));
        }
        
        /// <summary>
        /// Null-userState form of the release listing.
        /// </summary>
        public void getReleasesAsync(wsAuth token, wsProject project) {
            this.getReleasesAsync(token, project, null);
        }
        
        /// <summary>
        /// Same lazy caching of the callback as every other operation here.
        /// </summary>
        public void getReleasesAsync(wsAuth token, wsProject project, object userState) {
            if ((this.getReleasesOperationCompleted == null)) {
                this.getReleasesOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetReleasesOperationCompleted);
            }
            this.InvokeAsync("getReleases", new object[] {
                        token,
                        project}, this.getReleasesOperationCompleted, userState);
        }
        
        /// <summary>
        /// Forwards the release list to getReleasesCompleted subscribers.
        /// </summary>
        private void OngetReleasesOperationCompleted(object arg) {
            if ((this.getReleasesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getReleasesCompleted(this, new getReleasesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Both refId and scope are 32-bit ints, each guarded by its own Specified flag. For
        /// example, scopeSpecified=false sends only refId.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("getPermissionsByRefAndScope", RequestNamespace="http://v3.ws.contour.jamasoftware.com/", ResponseNamespace="http://v3.ws.contour.jamasoftware.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public wsPermissions getPermissionsByRefAndScope([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] wsAuth token, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] int refId, [System.Xml.Serialization.XmlIgnoreAttribute()] [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] bool refIdSpecified, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] int scope, [System.Xml.Serialization.XmlIgnoreAttribute()] [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] bool scopeSpecified) {
            // Five values in parameter order. The flags steer XmlSerializer and never become
            // elements.
            object[] results = this.Invoke("getPermissionsByRefAndScope", new object[] {
                        token,
                        refId,
                        refIdSpecified,
                        scope,
                        scopeSpecified});
            // Returns the deserialized wsPermissions object, or null when the response has no
            // return element.
            return ((wsPermissions)(results[0]));
        }
        
        /// <summary>
        /// Null-userState form of the permission query.
        /// </summary>
        public void getPermissionsByRefAndScopeAsync(wsAuth token, int refId, bool refIdSpecified, int scope, bool scopeSpecified) {
            this.getPermissionsByRefAndScopeAsync(token, refId, refIdSpecified, scope, scopeSpecified, null);
        }
        
        /// <summary>
        /// Uses the same argument layout as the blocking call and completes through
        /// getPermissionsByRefAndScopeCompleted.
        /// </summary>
        public void getPermissionsByRefAndScopeAsync(wsAuth token, int refId, bool refIdSpecified, int scope, bool scopeSpecified, object userState) {
            if ((this.getPermissionsByRefAndScopeOperationCompleted == null)) {
                this.getPermissionsByRefAndScopeOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetPermissionsByRefAndScopeOperationCompleted);
            }
            this.InvokeAsync("getPermissionsByRefAndScope", new object[] {
                        token,
                        refId,
                        refIdSpecified,
                        scope,
                        scopeSpecified}, this.getPermissionsByRefAndScopeOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises the permission result on the captured context when a handler is attached.
        /// </summary>
        private void OngetPermissionsByRefAndScopeOperationCompleted(object arg) {
            if ((this.getPermissionsByRefAndScopeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getPermissionsByRefAndScopeCompleted(this, new getPermissionsByRefAndScopeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Lists relationship types for one organization. organizationIdSpecified=false omits the
        /// id.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("getRelationshipTypeList", RequestNamespace="http://v3.ws.contour.jamasoftware.com/", ResponseNamespace="http://v3.ws.contour.jamasoftware.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public wsRelationshipType[] getRelationshipTypeList([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] wsAuth token, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] long organizationId, [System.Xml.Serialization.XmlIgnoreAttribute()] [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] bool organizationIdSpecified) {
            object[] results = this.Invoke("getRelationshipTypeList", new object[] {
                        token,
                        organizationId,
                        organizationIdSpecified});
            // The type array as deserialized; it may be null.
            return ((wsRelationshipType[])(results[0]));
        }
        
        /// <summary>
        /// Null-userState form of the relationship type listing.
        /// </summary>
        public void getRelationshipTypeListAsync(wsAuth token, long organizationId, bool organizationIdSpecified) {
            this.getRelationshipTypeListAsync(token, organizationId, organizationIdSpecified, null);
        }
        
        /// <summary>
        /// Caches the callback on first use, like the other operations.
        /// </summary>
        public void getRelationshipTypeListAsync(wsAuth token, long organizationId, bool organizationIdSpecified, object userState) {
            if ((this.getRelationshipTypeListOperationCompleted == null)) {
                this.getRelationshipTypeListOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetRelationshipTypeListOperationCompleted);
            }
            this.InvokeAsync("getRelationshipTypeList", new object[] {
                        token,
                        organizationId,
                        organizationIdSpecified}, this.getRelationshipTypeListOperationCompleted, userState);
        }
        
        /// <summary>
        /// Forwards the relationship type list to subscribers of getRelationshipTypeListCompleted.
        /// </summary>
        private void OngetRelationshipTypeListOperationCompleted(object arg) {
            if ((this.getRelationshipTypeListCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getRelationshipTypeListCompleted(this, new getRelationshipTypeListCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// XmlElement("steps") on the array makes XmlSerializer write each entry as its own
        /// repeated steps element inside the request, with no wrapping array element. A null or
        /// empty array therefore sends no steps at all. testRunId, durationInMinutes and
        /// passedWithErrors each have a presence flag, but actualResults does not.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("executeTestRun", RequestNamespace="http://v3.ws.contour.jamasoftware.com/", ResponseNamespace="http://v3.ws.contour.jamasoftware.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void executeTestRun([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] wsAuth token, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] int testRunId, [System.Xml.Serialization.XmlIgnoreAttribute()] [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] bool testRunIdSpecified, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] int durationInMinutes, [System.Xml.Serialization.XmlIgnoreAttribute()] [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] bool durationInMinutesSpecified, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] string actualResults, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] bool passedWithErrors, [System.Xml.Serialization.XmlIgnoreAttribute()] [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] bool passedWithErrorsSpecified, [System.Xml.Serialization.XmlElementAttribute("steps", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] wsTestRunStep[] steps, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] out wsTestRunStatus @return, [System.Xml.Serialization.XmlIgnoreAttribute()] [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] out bool returnSpecified) {
            // Nine input values in parameter order. Any of the three flags set to false removes
            // its paired value from the request.
            object[] results = this.Invoke("executeTestRun", new object[] {
                        token,
                        testRunId,
                        testRunIdSpecified,
                        durationInMinutes,
                        durationInMinutesSpecified,
                        actualResults,
                        passedWithErrors,
                        passedWithErrorsSpecified,
                        steps});
            // The status comes back boxed as the wsTestRunStatus enum. When returnSpecified is
            // false, @return holds the enum's zero value, not a status reported by the server.
            @return = ((wsTestRunStatus)(results[0]));
            returnSpecified = ((bool)(results[1]));
        }
        
        /// <summary>
        /// Null-userState form of recording a test run; the status pair arrives through
        /// executeTestRunCompleted.
        /// </summary>
        public void executeTestRunAsync(wsAuth token, int testRunId, bool testRunIdSpecified, int durationInMinutes, bool durationInMinutesSpecified, string actualResults, bool passedWithErrors, bool passedWithErrorsSpecified, wsTestRunStep[] steps) {
            this.executeTestRunAsync(token, testRunId, testRunIdSpecified, durationInMinutes, durationInMinutesSpecified, actualResults, passedWithErrors, passedWithErrorsSpecified, steps, null);
        }
        
        /// <summary>
        /// Carries the same steps array and flags as the blocking call. Because serialization
        /// happens when the request is sent, the caller should leave the steps array unchanged
        /// until then.
        /// </summary>
        public void executeTestRunAsync(wsAuth token, int testRunId, bool testRunIdSpecified, int durationInMinutes, bool durationInMinutesSpecified, string actualResults, bool passedWithErrors, bool passedWithErrorsSpecified, wsTestRunStep[] steps, object userState) {
            if ((this.executeTestRunOperationCompleted == null)) {
                this.executeTestRunOperationCompleted = new System.Threading.SendOrPostCallback(this.OnexecuteTestRunOperationCompleted);
            }
            // The argument order must match the blocking method's parameters exactly. Moving
            // actualResults or steps would misplace values during serialization.
            this.InvokeAsync("executeTestRun", new object[] {
                        token,
                        testRunId,
                        testRunIdSpecified,
                        durationInMinutes,
                        durationInMinutesSpecified,
                        actualResults,
                        passedWithErrors,
                        passedWithErrorsSpecified,
                        steps}, this.executeTestRunOperationCompleted, userState);
        }
        
        /// <summary>
        /// Delivers the test-run status pair, or the failure in Error, to subscribers.
        /// </summary>
        private void OnexecuteTestRunOperationCompleted(object arg) {
            if ((this.executeTestRunCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.executeTestRunCompleted(this, new executeTestRunCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Fetches one lookup by its int id. lookupIdSpecified=false omits the id from the request.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("getLookup", RequestNamespace="http://v3.ws.contour.jamasoftware.com/", ResponseNamespace="http://v3.ws.contour.jamasoftware.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public wsLookup getLookup([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] wsAuth token, [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] int lookupId, [System.Xml.Serialization.XmlIgnoreAttribute()] [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] bool lookupIdSpecified) {
            object[] results = this.Invoke("getLookup", new object[] {
                        token,
                        lookupId,
                        lookupIdSpecified});
            // A missing return element yields null rather than an exception.
            return ((wsLookup)(results[0]));
        }
        
        /// <summary>
        /// Null-userState form of the single lookup fetch.
        /// </summary>
        public void getLookupAsync(wsAuth token, int lookupId, bool lookupIdSpecified) {
            this.getLookupAsync(token, lookupId, lookupIdSpecified, null);
        }
        
        /// <summary>
        /// Caches its own callback and starts the request without blocking.
        /// </summary>
        public void getLookupAsync(wsAuth token, int lookupId, bool lookupIdSpecified, object userState) {
            if ((this.getLookupOperationCompleted == null)) {
                this.getLookupOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetLookupOperationCompleted);
            }
            this.InvokeAsync("getLookup", new object[] {
                        token,
                        lookupId,
                        lookupIdSpecified}, this.getLookupOperationCompleted, userState);
        }
        
        /// <summary>
        /// Final relay: passes the fetched lookup, or the error, to getLookupCompleted subscribers
        /// if any are attached.
        /// </summary>
        private void OngetLookupOperationCompleted(object arg) {
            if ((this.getLookupCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getLookupCompleted(this, new getLookupCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
    }
}
