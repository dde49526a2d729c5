/*
 * Carries one local file through an upload: its FileInfo, digest, remote path, chosen action and
 * the handlers to run after it is sent. CancelException gives cancellation its own exception type.
 * Post-upload handlers receive the entry and the IFTP connection, can be copied to a clone and can
 * be removed in one call.
 */
using System.IO;
using System;
using System.Linq;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia {
	internal class CancelException : Exception {
		public CancelException(string message) : base(message) { }
	}

	internal class UploadFile {
		public FileInfo File { get; set; }
		public string Digest { get; set; }
		public string RemoteFile { get; set; }
		public UploadAction UploadAction { get; set; }

		public event Action<UploadFile,IFTP> PostUploadAction;

		public void RunPostUploadActions(IFTP oftp) {
			// Handlers run in subscription order, and nothing happens when none are subscribed.
			if(PostUploadAction != null) PostUploadAction(this, oftp);
		}

		public UploadFile Clone() {
			var uf = new UploadFile { 
				Digest = Digest,
				RemoteFile = this.RemoteFile,
				UploadAction = this.UploadAction,
				File = File
			};

			if(PostUploadAction != null) {
				// Handlers are subscribed one by one, so the clone gets the same handlers in the
				// same order. File and the other fields are shared references.
				foreach(var act in PostUploadAction.GetInvocationList().Cast<Action<UploadFile, IFTP>>()) {
					uf.PostUploadAction += act;
				}
			}

			return uf;
		}

		public void ClearPostActions() {
			if(PostUploadAction == null) return;
			// GetInvocationList returns an array snapshot, so removing handlers from the event
			// does not disturb the loop.
			foreach(var act in PostUploadAction.GetInvocationList()) {
				PostUploadAction -= (Action<UploadFile, IFTP>)act;
			}
		}

		public override string ToString() {
			return String.Format("UploadFile(File: {0}, Digest: {1},RemoteFile: {2},UploadAction: {3},PostUploadAction: {4})", File, Digest, RemoteFile, UploadAction, PostUploadAction);
		}
	}
}
