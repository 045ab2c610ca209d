using System;

namespace BrideVo.Script
{
	/// <summary>
	/// Base of the version stores (as FolderDocHelperBase is of the folder stores): every operation
	/// throws until a subclass overrides it; Dispose only marks the object.
	/// </summary>
	public class VersionDocHelperBase : IVersionDocHelper, IDisposable
	{
		public bool IsDisposed { get; protected set; }
		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}
		protected virtual void Dispose(bool disposing)
		{
			if (IsDisposed)
				return;

			IsDisposed = true;
		}
		public virtual VersionDoc FindVersionDoc(string sAppID, string sUserID, string sGroup)
		{
			throw new NotImplementedException("IVersionDocHelper::FindVersionDoc is not impelmented");
		}
		public virtual void InsertVersion(string sAppID, string sUserID, string sGroup, VersionDoc version)
		{
			throw new NotImplementedException("IVersionDocHelper::InsertVersion is not impelmented");
		}
		public virtual void UpdateVersion(string sAppID, string sUserID, string sGroup, VersionDoc version)
		{
			throw new NotImplementedException("IVersionDocHelper::UpdateVersion is not impelmented");
		}
	}
}
