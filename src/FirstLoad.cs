using UnityEngine;

public class FirstLoad : MonoBehaviour {

    void Awake()
    {
        // CURRENT VERSION PATH
        if (PlayerPrefs.GetInt("firstLoadHappened") == 1) // if false, we know this is an update from an version where the job didn't exist.
        {
            // CHECK IF THIS PERSON LIED TO US
            if (PlayerPrefs.GetInt("ownershipCheckOccurred") == 0) // if ownership check has not occured
            {
                PlayerPrefs.SetInt("priorOwner", 1); // to make up for there mistake, they get prior credit.
                PlayerPrefs.SetInt("ownershipCheckOccurred", 1); // since were checking now, we record the occurrence on the disk.
            }

            // write full version exists, for any version transition level checks
            PlayerPrefs.SetInt("firstLoadHappened", 1);

        }
        else if (PlayerPrefs.GetInt("firstLoadHappened") == 0) // NEW USER PATH)
        {
            // first time configs
            PlayerPrefs.SetInt("ownershipCheckOccurred", 1);
            PlayerPrefs.SetInt("numTimesUntilShowRating", 20);

            PlayerPrefs.SetInt("firstLoadHappened", 1);
        }
		
		if(PlayerPrefs.GetInt("v15firstLoadHappened") == 0) {
			PlayerPrefs.SetInt("firstLoadHappened", 1);
		}
    }
}
