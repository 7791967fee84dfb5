namespace IXRIRIO.View4.AutoTestAddOn.JamaWebReference1
{
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.7.2046.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(Namespace = "http://v3.ws.contour.jamasoftware.com/")]
    public class wsComment
    {
        private bool activeField;
        private bool activeFieldSpecified;
        private string avatarField;
        private wsComment[] childCommentsField;
        private string commentTextField;
        private int commentTypeField;
        private bool commentTypeFieldSpecified;
        private int createdByField;
        private bool createdByFieldSpecified;
        private System.DateTime createdDateField;
        private bool createdDateFieldSpecified;
        private int documentIdField;
        private bool documentIdFieldSpecified;
        private string documentKeyField;
        private string documentNameField;
        private int documentVersionIdField;
        private bool documentVersionIdFieldSpecified;
        private System.DateTime entryDateField;
        private bool entryDateFieldSpecified;
        private long idField;
        private bool idFieldSpecified;
        private bool importantField;
        private bool importantFieldSpecified;
        private int originDocumentIdField;
        private bool originDocumentIdFieldSpecified;
        private int parentIdField;
        private bool parentIdFieldSpecified;
        private int refIdField;
        private bool refIdFieldSpecified;
        private int revisionSequenceField;
        private bool revisionSequenceFieldSpecified;
        private int scopeIdField;
        private bool scopeIdFieldSpecified;
        private int statusField;
        private bool statusFieldSpecified;
        private int threadIdField;
        private bool threadIdFieldSpecified;
        private System.DateTime threadUpdatedDateField;
        private bool threadUpdatedDateFieldSpecified;
        private int updatedByField;
        private bool updatedByFieldSpecified;
        private wsUser userField;
        private System.Nullable<int>[] userIdsWhoLikedField;

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool active
        {
            get { return this.activeField; }
            set { this.activeField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool activeSpecified
        {
            get { return this.activeFieldSpecified; }
            set { this.activeFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string avatar
        {
            get { return this.avatarField; }
            set { this.avatarField = value; }
        }

        [System.Xml.Serialization.XmlElement("childComments", Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = true)]
        public wsComment[] childComments
        {
            get { return this.childCommentsField; }
            set { this.childCommentsField = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string commentText
        {
            get { return this.commentTextField; }
            set { this.commentTextField = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int commentType
        {
            get { return this.commentTypeField; }
            set { this.commentTypeField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool commentTypeSpecified
        {
            get { return this.commentTypeFieldSpecified; }
            set { this.commentTypeFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int createdBy
        {
            get { return this.createdByField; }
            set { this.createdByField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool createdBySpecified
        {
            get { return this.createdByFieldSpecified; }
            set { this.createdByFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.DateTime createdDate
        {
            get { return this.createdDateField; }
            set { this.createdDateField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool createdDateSpecified
        {
            get { return this.createdDateFieldSpecified; }
            set { this.createdDateFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int documentId
        {
            get { return this.documentIdField; }
            set { this.documentIdField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool documentIdSpecified
        {
            get { return this.documentIdFieldSpecified; }
            set { this.documentIdFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string documentKey
        {
            get { return this.documentKeyField; }
            set { this.documentKeyField = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string documentName
        {
            get { return this.documentNameField; }
            set { this.documentNameField = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int documentVersionId
        {
            get { return this.documentVersionIdField; }
            set { this.documentVersionIdField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool documentVersionIdSpecified
        {
            get { return this.documentVersionIdFieldSpecified; }
            set { this.documentVersionIdFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.DateTime entryDate
        {
            get { return this.entryDateField; }
            set { this.entryDateField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool entryDateSpecified
        {
            get { return this.entryDateFieldSpecified; }
            set { this.entryDateFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long id
        {
            get { return this.idField; }
            set { this.idField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool idSpecified
        {
            get { return this.idFieldSpecified; }
            set { this.idFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool important
        {
            get { return this.importantField; }
            set { this.importantField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool importantSpecified
        {
            get { return this.importantFieldSpecified; }
            set { this.importantFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int originDocumentId
        {
            get { return this.originDocumentIdField; }
            set { this.originDocumentIdField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool originDocumentIdSpecified
        {
            get { return this.originDocumentIdFieldSpecified; }
            set { this.originDocumentIdFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int parentId
        {
            get { return this.parentIdField; }
            set { this.parentIdField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool parentIdSpecified
        {
            get { return this.parentIdFieldSpecified; }
            set { this.parentIdFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int refId
        {
            get { return this.refIdField; }
            set { this.refIdField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool refIdSpecified
        {
            get { return this.refIdFieldSpecified; }
            set { this.refIdFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int revisionSequence
        {
            get { return this.revisionSequenceField; }
            set { this.revisionSequenceField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool revisionSequenceSpecified
        {
            get { return this.revisionSequenceFieldSpecified; }
            set { this.revisionSequenceFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int scopeId
        {
            get { return this.scopeIdField; }
            set { this.scopeIdField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool scopeIdSpecified
        {
            get { return this.scopeIdFieldSpecified; }
            set { this.scopeIdFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int status
        {
            get { return this.statusField; }
            set { this.statusField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool statusSpecified
        {
            get { return this.statusFieldSpecified; }
            set { this.statusFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int threadId
        {
            get { return this.threadIdField; }
            set { this.threadIdField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool threadIdSpecified
        {
            get { return this.threadIdFieldSpecified; }
            set { this.threadIdFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.DateTime threadUpdatedDate
        {
            get { return this.threadUpdatedDateField; }
            set { this.threadUpdatedDateField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool threadUpdatedDateSpecified
        {
            get { return this.threadUpdatedDateFieldSpecified; }
            set { this.threadUpdatedDateFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int updatedBy
        {
            get { return this.updatedByField; }
            set { this.updatedByField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool updatedBySpecified
        {
            get { return this.updatedByFieldSpecified; }
            set { this.updatedByFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public wsUser user
        {
            get { return this.userField; }
            set { this.userField = value; }
        }

        [System.Xml.Serialization.XmlElement("userIdsWhoLiked", Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = true)]
        public System.Nullable<int>[] userIdsWhoLiked
        {
            get { return this.userIdsWhoLikedField; }
            set { this.userIdsWhoLikedField = value; }
        }
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.7.2046.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(Namespace = "http://v3.ws.contour.jamasoftware.com/")]
    public class wsReleaseType
    {
        private int categoryField;
        private bool categoryFieldSpecified;
        private int defaultValueField;
        private bool defaultValueFieldSpecified;
        private string descriptionField;
        private long idField;
        private bool idFieldSpecified;
        private string nameField;
        private int refIdField;
        private bool refIdFieldSpecified;
        private int scopeField;
        private bool scopeFieldSpecified;

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int category
        {
            get { return this.categoryField; }
            set { this.categoryField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool categorySpecified
        {
            get { return this.categoryFieldSpecified; }
            set { this.categoryFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int defaultValue
        {
            get { return this.defaultValueField; }
            set { this.defaultValueField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool defaultValueSpecified
        {
            get { return this.defaultValueFieldSpecified; }
            set { this.defaultValueFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string description
        {
            get { return this.descriptionField; }
            set { this.descriptionField = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long id
        {
            get { return this.idField; }
            set { this.idField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool idSpecified
        {
            get { return this.idFieldSpecified; }
            set { this.idFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string name
        {
            get { return this.nameField; }
            set { this.nameField = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int refId
        {
            get { return this.refIdField; }
            set { this.refIdField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool refIdSpecified
        {
            get { return this.refIdFieldSpecified; }
            set { this.refIdFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int scope
        {
            get { return this.scopeField; }
            set { this.scopeField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool scopeSpecified
        {
            get { return this.scopeFieldSpecified; }
            set { this.scopeFieldSpecified = value; }
        }
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.7.2046.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(Namespace = "http://v3.ws.contour.jamasoftware.com/")]
    public class wsRelease
    {
        private bool activeField;
        private string descriptionField;
        private long idField;
        private bool idFieldSpecified;
        private string imageField;
        private string nameField;
        private System.DateTime releaseDateField;
        private bool releaseDateFieldSpecified;
        private wsReleaseType releaseTypeField;
        private int sortOrderField;
        private bool sortOrderFieldSpecified;

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool active
        {
            get { return this.activeField; }
            set { this.activeField = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string description
        {
            get { return this.descriptionField; }
            set { this.descriptionField = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long id
        {
            get { return this.idField; }
            set { this.idField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool idSpecified
        {
            get { return this.idFieldSpecified; }
            set { this.idFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string image
        {
            get { return this.imageField; }
            set { this.imageField = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string name
        {
            get { return this.nameField; }
            set { this.nameField = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.DateTime releaseDate
        {
            get { return this.releaseDateField; }
            set { this.releaseDateField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool releaseDateSpecified
        {
            get { return this.releaseDateFieldSpecified; }
            set { this.releaseDateFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public wsReleaseType releaseType
        {
            get { return this.releaseTypeField; }
            set { this.releaseTypeField = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int sortOrder
        {
            get { return this.sortOrderField; }
            set { this.sortOrderField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool sortOrderSpecified
        {
            get { return this.sortOrderFieldSpecified; }
            set { this.sortOrderFieldSpecified = value; }
        }
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.7.2046.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(Namespace = "http://v3.ws.contour.jamasoftware.com/")]
    public class wsEventType
    {
        private string descriptionField;
        private long idField;
        private bool idFieldSpecified;
        private string nameField;

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string description
        {
            get { return this.descriptionField; }
            set { this.descriptionField = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long id
        {
            get { return this.idField; }
            set { this.idField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool idSpecified
        {
            get { return this.idFieldSpecified; }
            set { this.idFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string name
        {
            get { return this.nameField; }
            set { this.nameField = value; }
        }
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.7.2046.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(Namespace = "http://v3.ws.contour.jamasoftware.com/")]
    public class wsActivity
    {
        private string actionField;
        private System.Nullable<int>[] affectedItemIdsField;
        private string commentsField;
        private System.DateTime dateField;
        private bool dateFieldSpecified;
        private wsEventType eventTypeField;
        private long idField;
        private bool idFieldSpecified;
        private wsItem itemField;
        private int objectTypeField;
        private bool objectTypeFieldSpecified;
        private wsUser userField;
        private string userCommentField;

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string action
        {
            get { return this.actionField; }
            set { this.actionField = value; }
        }

        [System.Xml.Serialization.XmlElement("affectedItemIds", Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = true)]
        public System.Nullable<int>[] affectedItemIds
        {
            get { return this.affectedItemIdsField; }
            set { this.affectedItemIdsField = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string comments
        {
            get { return this.commentsField; }
            set { this.commentsField = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.DateTime date
        {
            get { return this.dateField; }
            set { this.dateField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool dateSpecified
        {
            get { return this.dateFieldSpecified; }
            set { this.dateFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public wsEventType eventType
        {
            get { return this.eventTypeField; }
            set { this.eventTypeField = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long id
        {
            get { return this.idField; }
            set { this.idField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool idSpecified
        {
            get { return this.idFieldSpecified; }
            set { this.idFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public wsItem item
        {
            get { return this.itemField; }
            set { this.itemField = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int objectType
        {
            get { return this.objectTypeField; }
            set { this.objectTypeField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool objectTypeSpecified
        {
            get { return this.objectTypeFieldSpecified; }
            set { this.objectTypeFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public wsUser user
        {
            get { return this.userField; }
            set { this.userField = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string userComment
        {
            get { return this.userCommentField; }
            set { this.userCommentField = value; }
        }
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.7.2046.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(Namespace = "http://v3.ws.contour.jamasoftware.com/")]
    public class wsItem
    {
        private int childDocumentTypeIdField;
        private bool childDocumentTypeIdFieldSpecified;
        private System.DateTime createdDateField;
        private bool createdDateFieldSpecified;
        private bool currentUserWritePermissionsField;
        private bool currentUserWritePermissionsFieldSpecified;
        private string descriptionField;
        private wsDocumentTypeCategory docTypeCategoryField;
        private int documentTypeIdField;
        private bool documentTypeIdFieldSpecified;
        private wsField[] fieldsField;
        private string globalIdField;
        private int globalSortOrderField;
        private bool globalSortOrderFieldSpecified;
        private bool hasChildrenField;
        private bool hasChildrenFieldSpecified;
        private int idField;
        private bool idFieldSpecified;
        private int indentField;
        private bool indentFieldSpecified;
        private bool isStructureOnlyField;
        private bool isStructureOnlyFieldSpecified;
        private System.DateTime modifiedDateField;
        private bool modifiedDateFieldSpecified;
        private string nameField;
        private int parentIdField;
        private bool parentIdFieldSpecified;
        private int projectIdField;
        private bool projectIdFieldSpecified;
        private string sequenceField;
        private int sortOrderField;
        private bool sortOrderFieldSpecified;

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int childDocumentTypeId
        {
            get { return this.childDocumentTypeIdField; }
            set { this.childDocumentTypeIdField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool childDocumentTypeIdSpecified
        {
            get { return this.childDocumentTypeIdFieldSpecified; }
            set { this.childDocumentTypeIdFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.DateTime createdDate
        {
            get { return this.createdDateField; }
            set { this.createdDateField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool createdDateSpecified
        {
            get { return this.createdDateFieldSpecified; }
            set { this.createdDateFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool currentUserWritePermissions
        {
            get { return this.currentUserWritePermissionsField; }
            set { this.currentUserWritePermissionsField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool currentUserWritePermissionsSpecified
        {
            get { return this.currentUserWritePermissionsFieldSpecified; }
            set { this.currentUserWritePermissionsFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string description
        {
            get { return this.descriptionField; }
            set { this.descriptionField = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public wsDocumentTypeCategory docTypeCategory
        {
            get { return this.docTypeCategoryField; }
            set { this.docTypeCategoryField = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int documentTypeId
        {
            get { return this.documentTypeIdField; }
            set { this.documentTypeIdField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool documentTypeIdSpecified
        {
            get { return this.documentTypeIdFieldSpecified; }
            set { this.documentTypeIdFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlElement("fields", Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = true)]
        public wsField[] fields
        {
            get { return this.fieldsField; }
            set { this.fieldsField = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string globalId
        {
            get { return this.globalIdField; }
            set { this.globalIdField = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int globalSortOrder
        {
            get { return this.globalSortOrderField; }
            set { this.globalSortOrderField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool globalSortOrderSpecified
        {
            get { return this.globalSortOrderFieldSpecified; }
            set { this.globalSortOrderFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool hasChildren
        {
            get { return this.hasChildrenField; }
            set { this.hasChildrenField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool hasChildrenSpecified
        {
            get { return this.hasChildrenFieldSpecified; }
            set { this.hasChildrenFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int id
        {
            get { return this.idField; }
            set { this.idField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool idSpecified
        {
            get { return this.idFieldSpecified; }
            set { this.idFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int indent
        {
            get { return this.indentField; }
            set { this.indentField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool indentSpecified
        {
            get { return this.indentFieldSpecified; }
            set { this.indentFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool isStructureOnly
        {
            get { return this.isStructureOnlyField; }
            set { this.isStructureOnlyField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool isStructureOnlySpecified
        {
            get { return this.isStructureOnlyFieldSpecified; }
            set { this.isStructureOnlyFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.DateTime modifiedDate
        {
            get { return this.modifiedDateField; }
            set { this.modifiedDateField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool modifiedDateSpecified
        {
            get { return this.modifiedDateFieldSpecified; }
            set { this.modifiedDateFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string name
        {
            get { return this.nameField; }
            set { this.nameField = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int parentId
        {
            get { return this.parentIdField; }
            set { this.parentIdField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool parentIdSpecified
        {
            get { return this.parentIdFieldSpecified; }
            set { this.parentIdFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int projectId
        {
            get { return this.projectIdField; }
            set { this.projectIdField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool projectIdSpecified
        {
            get { return this.projectIdFieldSpecified; }
            set { this.projectIdFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string sequence
        {
            get { return this.sequenceField; }
            set { this.sequenceField = value; }
        }

        [System.Xml.Serialization.XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int sortOrder
        {
            get { return this.sortOrderField; }
            set { this.sortOrderField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool sortOrderSpecified
        {
            get { return this.sortOrderFieldSpecified; }
            set { this.sortOrderFieldSpecified = value; }
        }
    }
}
