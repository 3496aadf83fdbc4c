/*
 * Runs the news tab and its slide-up banner. Awake hides the tab, records the resting height,
 * picks the platform's file names and fetches a four-line text file. A good fetch shows the tab,
 * fills the header and body and stores a link. If the news id is newer than the saved one, it
 * marks new news. ToggleBanner slides the banner up and loads its image, or slides it down; half a
 * second later it clears both requests so the next opening fetches again.
 */
using System.Collections;
using UnityEngine;

public class News : MonoBehaviour {

	public GameObject bannerPlane;
	public TextMesh headerText, bodyText;
	internal bool isOpen;
	public float upPosition, upPositioniPadStandalone, upPositioniPhone5;
	
	//notification objects will be disabled, the banner popup object with change these
	public Renderer newItemNotification, newsTab, newsTabGlow, newsText;
	
	GameObject bannerParent;
	
	float downPosition;
	bool bannerPopped;
	
	string fetchUrl = "http://banners.example/files/banner/";
	string fetchUrlPng = string.Empty;
	string fetchUrlTxt = string.Empty;
	
	WWW www, bannerwww;
	
	string urlText = string.Empty;
	
	void Awake(){
		newsTab.enabled = false;
		newsTabGlow.enabled = false;
		newsText.enabled = false;
		
		downPosition = transform.localPosition.y;
		
		bannerParent = gameObject;
		
		
		// This must run before the fetch, because the fetch URL is built from the file names it
		// sets.
		DeterminePlatform();
		
		StartCoroutine(CheckForNewNews());
	}
	
	private void DeterminePlatform(){
		if(Platforms.platform == Platform.WINDOWSSTANDALONE) {
			fetchUrlTxt = "bannerinfoSTANDALONE.txt";
			fetchUrlPng = "bannerSTANDALONE.png";
		} else if( Platforms.platform == Platform.IPHONE4 || Platforms.platform == Platform.IPHONE5 || 
			Platforms.platform == Platform.ALLANDROID || Platforms.platform == Platform.GALAXYNEXUS || Platforms.platform == Platform.GALAXYS3 || Platforms.platform == Platform.MAC) {
			fetchUrlTxt = "bannerinfoIPHONE.txt";
			fetchUrlPng = "bannerIPHONE.png";
		} else if(Platforms.platform == Platform.ALLIPADS){
			fetchUrlTxt = "bannerinfoIPAD.txt";
			fetchUrlPng = "bannerIPAD.png";
		} else {
			Debug.LogError("Bad platform for news retrieval");
		}
	}
	
	IEnumerator CheckForNewNews(){
		www = new WWW(fetchUrl + fetchUrlTxt);
		yield return www;
		
		// Only a finished request with no error enables the tab; all other results are only
		// logged.
		if(www != null && string.IsNullOrEmpty(www.error) && www.isDone) {
			newsTab.enabled = true;
			newsTabGlow.enabled = true;
			newsText.enabled = true;
			
			DisplayNewsText(www.text);
		} else if(www != null && www.isDone) {
			Debug.Log("Network error: " + www.error);
		} else if(www != null && !www.isDone) {
			Debug.Log("WWW wasnt done");
		} else {
			Debug.Log("WWW was null");
		}
		
	}
	
	private void DisplayNewsText(string newsText){
		if(newsText == string.Empty){
			print("bad content");
			return; //no news or bad connection
		}
		
		string[] lines = newsText.Split("\n"[0]);
		
		// The text must split into exactly four pieces: header, body, link and numeric id. A
		// newline after the fourth line makes five pieces, and the text is rejected.
		if(lines.Length != 4){
			print("input file has a bad number of lines");
			return;
		}
		
		
		headerText.text = LineBreak(lines[0], 47);
		bodyText.text = LineBreak(lines[1], 47);
		
		urlText = lines[2];
		
		// A non-numeric fourth line throws here.
		int latestNewsID = int.Parse(lines[3]);
		
		//has the user seen this news before
		if(PlayerPrefs.GetInt("lastNewsSeen") < latestNewsID){
			newItemNotification.enabled = true;
			PlayerPrefs.SetInt("lastNewsSeen", latestNewsID);
		}
	}
	
	public void BannerClick() {
		if(urlText != string.Empty){
			Utilities.OpenURLWithModalDialogOnStandalone(urlText);
		} else {
			print("URL hasnt been loaded!");
		}
	}
	
	public void ToggleBanner() {
		isOpen = !isOpen;
		
		// bannerPopped stays true until UnloadBannerAndNews runs, so during the slide down a
		// toggle is read as another close.
		bool up = bannerPopped ? false : true;
		MoveBanner(up);
	}
	
	public void MoveBanner(bool up){
		if(!up && bannerPopped){
			iTween.MoveTo(bannerParent, iTween.Hash("y", downPosition, "time", 0.6f, "transition", "easeOutQuad"));
			
			if(bannerwww != null)
				StartCoroutine(UnloadBannerAndNews());
			
		} else if (up && !bannerPopped) {
			bannerPopped = true;
			
			//set up position to be a bit higher on ipads
			float upPos = Platforms.platform == Platform.ALLIPADS || Platforms.platform == Platform.WINDOWSSTANDALONE ? upPositioniPadStandalone : upPosition;
				
			if(Platforms.platform == Platform.GALAXYS3 || Platforms.IsMobileSixteenByNine || Platforms.IsMobileFiveByThree || Platforms.IsMobileSeventeenByTen || Platforms.IsMobileSixteenByTen)
				upPos = upPositioniPhone5;
				
			iTween.MoveTo(bannerParent, iTween.Hash("y", upPos, "time", 0.6f, "transition", "easeOutQuad"));
		
			if(bannerwww == null)
				StartCoroutine(LoadBannerImage());
			
			if(www == null)
				StartCoroutine(CheckForNewNews());
		}
	}
	
	IEnumerator LoadBannerImage(){
			string pngUrl = fetchUrl + fetchUrlPng;
			print(pngUrl);
			Debug.Log("Loading banner...");
			
			// The image is downloaded only while the plane is hidden, so a shown banner is not
			// fetched twice.
			if(!bannerPlane.renderer.enabled){
			
				bannerwww = new WWW(pngUrl);
				yield return bannerwww;
				
				if(bannerwww != null && string.IsNullOrEmpty(bannerwww.error) && bannerwww.isDone) {
					bannerPlane.renderer.material.mainTexture = bannerwww.texture;
					bannerPlane.renderer.enabled = true;
					// The new-item marker stays for 0.8 seconds after the image appears.
					yield return new WaitForSeconds(0.8f);
					newItemNotification.enabled = false;
				} else if(bannerwww != null && bannerwww.isDone) {
					Debug.Log("Network error: " + bannerwww.error);
					
					headerText.text = "Network Error";
					bodyText.text = "The server couldn't be reached!\nCheck back later.";
					
				} else if(bannerwww != null && !bannerwww.isDone) {
					Debug.Log("WWW wasnt done");
				} else {
					Debug.Log("WWW was null");
				}
			}
	}
	
	IEnumerator UnloadBannerAndNews(){
		yield return new WaitForSeconds(0.5f);
		
		bannerPlane.renderer.enabled = false;
		bannerwww = null;
		www = null;
		bannerPopped = false;
	}
	
	// return until either URL is valid or timeout (10 sec default) is passed
	IEnumerator WaitForWWW(WWW mywww, float	timeout = 10.0f) {
		// It stops waiting when the request finishes or when real time reaches the deadline.
		// Either way it ends without reporting which.
		float waitUntil = Time.realtimeSinceStartup + timeout;
		while (Time.realtimeSinceStartup < waitUntil) {
			if (mywww.isDone) {
				yield break;
			}
			yield return null;
		}
	}
	
	string LineBreak(string inp, int maxLength){
		string output = string.Empty;
		string tempString = inp;
	
		// Text of up to maxLength + 2 characters is returned unbroken.
		if(tempString.Length <= (maxLength + 2)){
			return tempString;
		}
		
		while(tempString.Length > maxLength){
			string firstChunk = tempString.Substring(0, maxLength);
			// A line breaks after the last space within the first maxLength characters and keeps
			// that space. With no space, it is cut at exactly maxLength. For example, a
			// 60-character text with a space at index 40 gives a 41-character line, then the other
			// 19 characters.
			int carrOffset = firstChunk.LastIndexOf(" ")+1;
			if(carrOffset == 0) carrOffset = maxLength;
			
			string lineText = tempString.Substring(0, carrOffset);
			
			output += lineText;
			
			tempString = tempString.Substring(carrOffset, (tempString.Length - carrOffset));
			
			if(tempString.Length > maxLength){
			output += "\n";
			} else {
				output += "\n" + tempString;
			}
		}
		
		return output;
	}
	
}
