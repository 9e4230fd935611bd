/*
 * Describes one document to import as read-write IDispatch properties that a COM caller sets one
 * by one. They cover the local path, cabinet and container ids, name, an existing document id and
 * version, several flags and profile attributes.
 */
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
	[Guid("E88E428C-B604-4C5B-B596-DF7168D37BB6")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IImportDocumentRequest
	{
		[DispId(1)]
		string LocalDocumentPath { get; set; }

		[DispId(2)]
		string CabinetId { get; set; }
		
		[DispId(3)]
		string ContainerId { get; set; }
		
		[DispId(4)]
		string DocumentName { get; set; }
		
		[DispId(5)]
		string DocumentId { get; set; }
		
		/// <summary>
		/// Typed object like the version parameters of Checkout and Download, so it crosses COM as
		/// a VARIANT that may hold a number or nothing.
		/// </summary>
		[DispId(6)]
		object DocumentVersion { get; set; }
		
		[DispId(7)]
		bool CreateNewVersion { get; set; }
		
		[DispId(8)]
		bool MakeOfficial { get; set; }
		
		[DispId(9)]
		IProfileAttributesCollection ProfileAttributes { get; set; }
		
		[DispId(10)]
		bool Checkout { get; set; }
		
		[DispId(11)]
		bool AddToRecents { get; set; }
	}
}
