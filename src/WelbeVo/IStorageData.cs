namespace WelbeVo
{
	/// <summary>
	/// Data a storage adapter saves; WorthValue tells which of two saves holds more progress.
	/// </summary>
	public interface IStorageData
	{
		float WorthValue { get; }
	}
}
