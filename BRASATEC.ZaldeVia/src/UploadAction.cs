namespace BRASATEC.ZaldeVia {
	/// <summary>
	/// What an upload does with one file, decided by comparing its digest with the server's copy:
	/// leave it (same digest), send it (new or changed), or remove the server's copy (gone locally).
	/// </summary>
	internal enum UploadAction {
		Skip = 0,
		Upload = 1,
		Delete = 2
	}
}
