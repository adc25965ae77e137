// Stand-in for the TurboActivate licence library. It always refuses: the program is never genuine or
// activated, no product key is valid, activation fails and the trial has no days. No key, file,
// setting or date makes it pass. Its enums and exception are the program's own (Common.cs, Utility.cs).
namespace GalroVex
{
	public class TurboActivate
	{
		public TurboActivate(string versionGuid, string datFile)
		{
		}

		public IsGenuineResult IsGenuine(uint daysBetweenChecks, uint graceDaysOnInetErr, bool skipOffline, bool offlineShowInetErr)
		{
			return IsGenuineResult.NotGenuine;
		}

		public bool IsActivated()
		{
			return false;
		}

		public bool IsProductKeyValid()
		{
			return false;
		}

		public string GetPKey()
		{
			throw new TurboActivateException("No product key has been saved.");
		}

		public bool CheckAndSavePKey(string productKey, TA_Flags flags)
		{
			return false;
		}

		public void Activate(string extraData)
		{
			throw new TurboActivateException("The product key is not valid.");
		}

		public void Deactivate(bool eraseProductKey)
		{
			throw new TurboActivateException("The product is not activated.");
		}

		public void UseTrial(TA_Flags flags, string extraData)
		{
		}

		public uint TrialDaysRemaining(TA_Flags useTrialFlags)
		{
			return 0;
		}

		public string GetFeatureValue(string featureName)
		{
			throw new TurboActivateException("The product is not activated.");
		}

		public bool IsDateValid(string dateTime, TA_DateCheckFlags flags)
		{
			return false;
		}
	}
}
