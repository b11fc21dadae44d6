/*
 * User actions; Cleanup and CancelDownload are aliases carrying UndoDownload's value, 3.
 */
namespace Aras.Tools.TallaRia.Models
{
	public enum ActionType
	{
		Download,
		Install,
		Restore,
		UndoDownload,
		SubscriberDownload,
		Cleanup = UndoDownload,
		CancelDownload = UndoDownload
	}
}
