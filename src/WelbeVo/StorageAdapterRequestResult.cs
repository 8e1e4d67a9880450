/*
 * Outcome of a storage request; Success is 0, the default value.
 */
namespace WelbeVo
{
	public enum StorageAdapterRequestResult
	{
		Success,
		Cancelled,
		Failure
	}
}
