using System.Collections.Generic;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic
{
	/// <summary>
	/// A directory of the module's tree, shared by all versions. A concrete directory supplies its
	/// name, its SIF ("data core type;gui type" in SIFAssemblyName) and the tree items handed to it.
	/// </summary>
	public abstract partial class CBaseDirectory : IBaseDirectory, ITreeItem
	{
		protected CBaseDatabase m_database;

		public CBaseDirectory(CBaseDatabase a_database)
		{
			m_database = a_database;
		}

		public IBaseDatabase database
		{
			get { return m_database; }
		}

		public virtual int id { get; protected set; }
		public virtual string name { get; protected set; }
		public virtual string SIFClassName { get; protected set; }
		public virtual string SIFAssemblyName { get; protected set; }
		public virtual int cyclicTime { get; protected set; }
		public virtual bool individualFlag { get; protected set; }

		public bool hasSIF
		{
			get { return !string.IsNullOrEmpty(SIFClassName); }
		}

		/// <summary>The tree items (parameters) handed to the SIF, in order.</summary>
		protected virtual IList<ITreeItem> sifParameters
		{
			get { return new List<ITreeItem>(); }
		}

		public IList<ITreeItem> getSIFCreateParams() { return sifParameters; }
		public IList<ITreeItem> getSIFUpdateToSIFParams() { return sifParameters; }
		public IList<ITreeItem> getSIFUpdateFromSIFParams() { return sifParameters; }
		public IList<ITreeItem> getSIFReadParams() { return sifParameters; }
		public IList<ITreeItem> getSIFWriteParams() { return sifParameters; }

		public virtual IActionResult preRead(IList<IDelayedOperation> a_delayedOperations) { return (CSimpleActionResult)true; }
		public virtual IActionResult preWrite(IList<IDelayedOperation> a_delayedOperations) { return (CSimpleActionResult)true; }
		public virtual IActionResult postRead(IList<IDelayedOperation> a_delayedOperations) { return (CSimpleActionResult)true; }
		public virtual IActionResult postWrite(IList<IDelayedOperation> a_delayedOperations) { return (CSimpleActionResult)true; }
		public virtual IActionResult preEdit(IList<IDelayedOperation> a_delayedOperations) { return (CSimpleActionResult)true; }
		public virtual IActionResult postEdit(IList<IDelayedOperation> a_delayedOperations) { return (CSimpleActionResult)true; }
		public virtual IActionResult cyclicAction(IList<IDelayedOperation> a_delayedOperations) { return (CSimpleActionResult)true; }

		protected virtual void onDirectoryFlagsChanged()
		{
		}
	}

	/// <summary>A separator line of the tree with its caption, shared by all versions.</summary>
	public abstract class CBaseSeparator : IBaseSeparator
	{
		protected CBaseDatabase m_database;

		public CBaseSeparator(CBaseDatabase a_database)
		{
			m_database = a_database;
		}

		public virtual int id { get; protected set; }
		public virtual string name { get; protected set; }

		protected virtual void onSeparatorFlagsChanged()
		{
		}
	}
}
