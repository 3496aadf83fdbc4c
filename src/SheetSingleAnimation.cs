/*
 * Plays a sprite-sheet animation by scaling the material's texture to one frame and moving its
 * offset. Update advances a float position by animationSpeed times deltaTime and floors it to a
 * frame index. IterateSections may then pull playback back to repeat a frame range, and
 * SetTextureOffset maps the frame to UV coordinates. Start must run first, because it creates the
 * material instance, sets the scale and converts the serialized sections. Subclasses can override
 * Update and the OnAnimationEnd hook.
 */
using UnityEngine;

public class SheetSingleAnimation : MonoBehaviour
{
	private int currentAnimationFrame = 0;
	private int previousAnimationFrame = -1;
	
	public float animationSpeed = 0.0f;
	private float animationOffset = 0.0f;
	
	public int numFramesInRow;
	public int numFramesTotal;
	
	public Vector2 frameSize;//width and height of each frame in the sheet
	
	public bool isEnabled = false;
	
	private Material mat;
	
	public bool loopAnimation = false;
	
	
	/// <summary>
	/// A section is entered only if its start is greater than this value. Nothing here resets it,
	/// not even ResetToBeginning, so each section is entered at most once.
	/// </summary>
	private int lastEnteredSectionStart = -1;
	private Section currentSection;
	private Section[] sections;
	/// <summary>
	/// Each Vector3 is (start, end, repeat) and is converted in Start.
	/// </summary>
	public Vector3[] _sections;//in list cus Unity can't handle serializing anything that has structs inside it
	/// <summary>
	/// 0 means no section is running; 1 means currentSection is running.
	/// </summary>
	private int sectionState = 0;
	
	public struct Section
	{
		public int sectionStart;
		public int sectionEnd;
		public int sectionRepeat;
		
		public Section(int _sectionStart, int _sectionEnd, int _sectionRepeat)
		{
			sectionStart = _sectionStart;
			sectionEnd = _sectionEnd;
			sectionRepeat = _sectionRepeat;
		}
		
		public Section(Vector3 v)
		{
			// Components are floored, so (2.9, 5, 3) becomes start 2, end 5, repeat 3.
			sectionStart = Mathf.FloorToInt(v.x);
			sectionEnd = Mathf.FloorToInt(v.y);
			sectionRepeat = Mathf.FloorToInt(v.z);
		}
		
		public override string ToString()
		{
			return "start: " + sectionStart + " end: " + sectionEnd + " repeat: " + sectionRepeat;
		}
	};
	
	void Start()
	{
		mat = renderer.material;
		// A 64x64 frame on a 256x256 texture gives a scale of (0.25, 0.25), so exactly one frame
		// shows.
		mat.mainTextureScale = new Vector2(frameSize.x / mat.mainTexture.width, frameSize.y / mat.mainTexture.height);
		
		sections = new Section[_sections.Length];
		for (int i = 0; i < _sections.Length; i++)
		{
			sections[i] = new Section(_sections[i]);
		}
		_sections = null;
	}
	
	
	public void ResetToBeginning() {
		currentAnimationFrame = 0;
		animationOffset = 0.0f;
		sectionState = 0;//stoped
		mat.mainTextureOffset = new Vector2(0, 0);
	}
	
	protected virtual void Update()
	{
		if (isEnabled)
		{
			previousAnimationFrame = currentAnimationFrame;
            //Animation Offset
            animationOffset += animationSpeed * Time.deltaTime;
			//if we have reached the end of the animation..
            if(animationOffset > numFramesTotal-1) {
				if(loopAnimation)
					animationOffset -= Mathf.Floor(animationOffset);
				else
					OnAnimationEnd();
			}
			
			currentAnimationFrame = Mathf.FloorToInt(animationOffset);
			
			IterateSections();
			
			SetTextureOffset();
		}
	}
	
	private void IterateSections() {
		// Sections are only checked when the frame index has changed since the last Update.
		if(currentAnimationFrame != previousAnimationFrame) {
			if(sectionState == 0) {//stopped
				for(int i = 0; i < sections.Length; i++) {
					Section s = sections[i];
					// The first section in array order whose start has been reached wins. The
					// frame snaps to that start, but animationOffset is left alone, so only this
					// Update's texture uses the snapped frame.
					if(currentAnimationFrame >= s.sectionStart && lastEnteredSectionStart < s.sectionStart) {
						currentAnimationFrame = s.sectionStart;
						sectionState = 1;//set to running
						currentSection = s;
						lastEnteredSectionStart = currentSection.sectionStart;
						break;
					}
				}
			}
			else if(sectionState == 1) {//running
				//if we're over the end of the section
				if(currentAnimationFrame > currentSection.sectionEnd) {
					// With section (2,4,3), a position of 5.2 loses floor(5.2)-2=3 and becomes
					// 2.2, and repeat drops to 2. The next overrun drops it to 1, and the one
					// after that stops the section, giving three passes. currentSection is a
					// struct copy, so the stored sections keep their counts.
					if(currentSection.sectionRepeat > 1) {
						animationOffset -= (Mathf.Floor(animationOffset) - lastEnteredSectionStart);
						currentAnimationFrame = lastEnteredSectionStart;
						currentSection.sectionRepeat--;
					}
					else
						sectionState = 0;//back to stopped
				}
			}
		}
	}
	
	private void SetTextureOffset() {
		//Now get teh correct place for this frame and set that to offset
		Vector2 newTextureOffset = Vector2.zero;
		
		// UV origin is bottom-left, so rows count down from the top. With 4 frames per row and
		// scale 0.25, frame 5 is row 1, giving y = 0.75 - 0.25 = 0.5 and x = 1 × 0.25 = 0.25.
		newTextureOffset.y = (1 - mat.mainTextureScale.y) - ((Mathf.FloorToInt(currentAnimationFrame / numFramesInRow) * mat.mainTextureScale.y) % 1);
		
		newTextureOffset.x = (currentAnimationFrame % numFramesInRow) * mat.mainTextureScale.x;
		
		mat.mainTextureOffset = newTextureOffset;
	}
	
	/// <summary>
	/// An empty hook for subclasses; see Update for when it is called.
	/// </summary>
	protected virtual void OnAnimationEnd() {
		
	}
}
