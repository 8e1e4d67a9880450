/*
 * The least an ad backend offers: start-up, and whether start-up has finished.
 */
namespace WelbeVo
{
	public interface IAdsAdapter
	{
		bool IsInitialized { get; }

		void Initialize();
	}
}
