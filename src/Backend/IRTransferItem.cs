namespace BDUT.Backend
{
	/// <summary>
	/// One file's copy job: its source, destination in an app, size and progress.
	/// </summary>
	internal class IRTransferItem
	{
		public string SourcePath;
		public string DestinationPath;
		public string DestinationService;
		public long   FileSize;
		public long   BytesTransfered;
		public bool   TriedTransfer;
	}
}
