/*
 * Draws a Unity immediate-mode test panel whose buttons, sliders and toggles drive the static
 * AudioController. It covers music playback and volume, playlist control, one-shot and fading
 * looped effects by string ID, and a category created at runtime that holds a clip assigned in the
 * Inspector. OnGUI draws the fixed-position left and middle columns, then calls DrawGuiRightSide
 * and DrawGuiBottom, so all four areas are rebuilt on every GUI event. The private fields hold the
 * last value of the controls that act only on a change, and two flags decide which right-side
 * buttons appear. Sound IDs are passed exactly as typed in each call.
 */
using UnityEngine;

public class SoundTestScript : MonoBehaviour {

	/// <summary>
	/// Unity serializes public fields, so this is set in the Inspector; while it is null the
	/// create-category button is never drawn and no custom category can be made.
	/// </summary>
	public AudioClip customAudioClip;
	
	/// <summary>
	/// Mirrors the Pause Music toggle and is compared with the toggle's new value, so PauseMusic or
	/// UnpauseMusic fires only when the toggle flips, not on every GUI pass.
	/// </summary>
	private bool musicPaused = false;
	/// <summary>
	/// Last value of the music slider, starting at 1. It is never read back from AudioController,
	/// so the slider shows 1 until moved, whatever the Music category volume really is.
	/// </summary>
	private float musicVolume = 1f;
	/// <summary>
	/// wasCategoryAdded stays true once the custom category exists; wasClipAdded is true from
	/// creation until RemoveAudioItem reports success.
	/// </summary>
	private bool wasClipAdded = false, wasCategoryAdded = false;
	
	/// <summary>
	/// Unity can call this several times per frame for layout, repaint and input events, and
	/// GUI.Button returns true only on the event carrying the click, so each action fires once per
	/// click.
	/// </summary>
	private void OnGUI(){
		// Volume Sliders
		GUI.Label(new Rect(210,10,100,30), "Global Volume");
		// Reads the current global volume and writes the slider result back on every pass, even
		// when the slider did not move, so a value set elsewhere is shown and kept rather than
		// replaced by a cached one.
		AudioController.SetGlobalVolume(GUI.HorizontalSlider(new Rect(210,30,100,30),AudioController.GetGlobalVolume(),0f,1f));
	
		if (GUI.Button(new Rect(20,10,150,30), "Music(Arcade06)"))
			AudioController.PlayMusic("Music(Arcade06)");
		GUI.Label(new Rect(210,50,100,30), "Music Volume");
		// Unlike the global slider, this is checked against musicVolume, so SetCategoryVolume for
		// "Music" is called only while the user drags.
		float music = GUI.HorizontalSlider(new Rect(210,70,100,30),musicVolume,0f,1f);
		if (music != musicVolume){
			musicVolume = music;
			AudioController.SetCategoryVolume("Music", musicVolume);
		}
		if (GUI.Button(new Rect(20,50,150,30), "Music(Arcade05)"))
			AudioController.PlayMusic("Music(Arcade05)");
		if (GUI.Button(new Rect(20,90,150,30), "Stop Music"))
			AudioController.StopMusic(0.3f);
		bool pause = GUI.Toggle(new Rect(20,130,150,30), musicPaused, "Pause Music");
		if (pause != musicPaused){
			musicPaused = pause;
			if (musicPaused)
				AudioController.PauseMusic();
			else
				AudioController.UnpauseMusic();
		}
		if (GUI.Button(new Rect(20,170,150,30), "Play Music Playlist"))
			AudioController.PlayMusicPlaylist();
		
		// Next and Previous are drawn only while IsPlaylistPlaying returns true; otherwise their
		// slots at y 210 and 250 stay empty.
		if (AudioController.IsPlaylistPlaying())
			if (GUI.Button(new Rect(20,210,150,30), "Next Track on Playlist"))
				AudioController.PlayNextMusicOnPlaylist();
		
		if (AudioController.IsPlaylistPlaying())
			if (GUI.Button(new Rect(20,250,150,30), "Previous Track on Playlist"))
				AudioController.PlayPreviousMusicOnPlaylist();
		
		// Loop and shuffle are read from and written to the singleton's fields on every pass, so
		// the toggles both show and overwrite whatever value the controller currently holds.
		AudioController.Instance.loopPlaylist = GUI.Toggle(new Rect(20,290,150,30), AudioController.Instance.loopPlaylist, "Loop Playlist");
		AudioController.Instance.shufflePlaylist = GUI.Toggle(new Rect(20,330,150,30), AudioController.Instance.shufflePlaylist, "Shuffle Playlist ");
			
		
		
		// Weapons
	
		GUI.Label(new Rect(400,10,150,30), "Weapons");
		// Single-shot effects are started with Play and left to finish; the returned object is not
		// kept.
		if (GUI.Button(new Rect(400,50,150,20), "lasergun"))
			AudioController.Play("lasergun");
		
		// Looped effects fade in over 0.3f through the object that Play returns, and the 50-wide
		// stop button at x 550 passes the same ID with 0.3f. Pressing play again while the loop
		// runs calls Play again for that ID.
		if (GUI.Button(new Rect(400,70,150,20), "m16_loop"))
			AudioController.Play("m16_loop").FadeIn(0.3f);
		if (GUI.Button(new Rect(550,70,50,20), "stop"))
			AudioController.Stop("m16_loop",0.3f);
			
		if (GUI.Button(new Rect(400,90,150,20), "minigun_loop"))
			AudioController.Play("minigun_loop").FadeIn(0.3f);
		if (GUI.Button(new Rect(550,90,50,20), "stop"))
			AudioController.Stop("minigun_loop",0.3f);
		
		if (GUI.Button(new Rect(400,110,150,20), "pistol"))
			AudioController.Play("pistol");
		
		if (GUI.Button(new Rect(400,130,150,20), "plasticbullet"))
			AudioController.Play("plasticbullet");
		
		if (GUI.Button(new Rect(400,150,150,20), "roketgun"))
			AudioController.Play("roketgun");
		
		if (GUI.Button(new Rect(400,170,150,20), "spacegun_03"))
			AudioController.Play("spacegun_03");
		
		if (GUI.Button(new Rect(400,190,150,20), "spacegun_09"))
			AudioController.Play("spacegun_09");
		
		if (GUI.Button(new Rect(400,210,150,20), "sword_whip_01"))
			AudioController.Play("sword_whip_01");
		
		if (GUI.Button(new Rect(400,230,150,20), "sword_whip_02"))
			AudioController.Play("sword_whip_02");
		
		if (GUI.Button(new Rect(400,250,150,20), "sword_whip_03"))
			AudioController.Play("sword_whip_03");
		
		if (GUI.Button(new Rect(400,270,150,20), "sword_whip_04"))
			AudioController.Play("sword_whip_04");
		
		if (GUI.Button(new Rect(400,290,150,20), "weapon_select_01"))
			AudioController.Play("weapon_select_01");
		
		if (GUI.Button(new Rect(400,310,150,20), "weapon_select_02"))
			AudioController.Play("weapon_select_02");
		
		
		
		
		// Vehicle
		GUI.Label(new Rect(600,10,150,30), "Vehicle");
		// Same pattern as the weapons column, one column right: the four loop IDs fade in and have
		// a stop button at x 750, the rest are one-shots.
		if (GUI.Button(new Rect(600,50,150,20), "car_engine_loop_01"))
			AudioController.Play("car_engine_loop_01").FadeIn(0.3f);
		if (GUI.Button(new Rect(750,50,50,20), "stop"))
			AudioController.Stop("car_engine_loop_01",0.3f);
		
		if (GUI.Button(new Rect(600,70,150,20), "car_engine_loop_02"))
			AudioController.Play("car_engine_loop_02").FadeIn(0.3f);
		if (GUI.Button(new Rect(750,70,50,20), "stop"))
			AudioController.Stop("car_engine_loop_02",0.3f);
		
		if (GUI.Button(new Rect(600,90,150,20), "car_engine_start"))
			AudioController.Play("car_engine_start");
		
		if (GUI.Button(new Rect(600,110,150,20), "car_engine_stop"))
			AudioController.Play("car_engine_stop");
		
		if (GUI.Button(new Rect(600,130,150,20), "gas_leak_01"))
			AudioController.Play("gas_leak_01");
		
		if (GUI.Button(new Rect(600,150,150,20), "gas_leak_02"))
			AudioController.Play("gas_leak_02");
		
		if (GUI.Button(new Rect(600,170,150,20), "gas_leak_loop_01"))
			AudioController.Play("gas_leak_loop_01").FadeIn(0.3f);
		if (GUI.Button(new Rect(750,170,50,20), "stop"))
			AudioController.Stop("gas_leak_loop_01",0.3f);
		
		if (GUI.Button(new Rect(600,190,150,20), "gas_leak_loop_02"))
			AudioController.Play("gas_leak_loop_02").FadeIn(0.3f);
		if (GUI.Button(new Rect(750,190,50,20), "stop"))
			AudioController.Stop("gas_leak_loop_02",0.3f);
		
		
		
		
		
		// Human
		GUI.Label(new Rect(800,10,150,30), "Human");
		// Rows step down by 20 from y 50, so the ninth button, applause_03, sits at 50 + 8 × 20 =
		// 210.
		if (GUI.Button(new Rect(800,50,150,20), "die_male_01"))
			AudioController.Play("die_male_01");
		
		if (GUI.Button(new Rect(800,70,150,20), "die_male_02"))
			AudioController.Play("die_male_02");
		
		if (GUI.Button(new Rect(800,90,150,20), "die_male_03"))
			AudioController.Play("die_male_03");
		
		if (GUI.Button(new Rect(800,110,150,20), "die_male_04"))
			AudioController.Play("die_male_04");
		
		if (GUI.Button(new Rect(800,130,150,20), "die_male_05"))
			AudioController.Play("die_male_05");
		
		if (GUI.Button(new Rect(800,150,150,20), "die_male_06"))
			AudioController.Play("die_male_06");
		
		if (GUI.Button(new Rect(800,170,150,20), "applause_01"))
			AudioController.Play("applause_01");
		
		if (GUI.Button(new Rect(800,190,150,20), "applause_02"))
			AudioController.Play("applause_02");
		
		if (GUI.Button(new Rect(800,210,150,20), "applause_03"))
			AudioController.Play("applause_03");
		
		
		// HIT & BREAK
		GUI.Label(new Rect(200,300,150,30), "Hit & Break");
		
		// Twenty buttons run from y 340 to 740, so on a screen shorter than that the lowest ones
		// are drawn off-screen.
		if (GUI.Button(new Rect(200,340,150,20), "break"))
			AudioController.Play("break");
		
		if (GUI.Button(new Rect(200,360,150,20), "glass_break_01"))
			AudioController.Play("glass_break_01");
		
		if (GUI.Button(new Rect(200,380,150,20), "glass_break_02"))
			AudioController.Play("glass_break_02");
		
		if (GUI.Button(new Rect(200,400,150,20), "glass_break_03"))
			AudioController.Play("glass_break_03");
		
		if (GUI.Button(new Rect(200,420,150,20), "hit_01"))
			AudioController.Play("hit_01");
		
		if (GUI.Button(new Rect(200,440,150,20), "hit_02"))
			AudioController.Play("hit_02");
		
		if (GUI.Button(new Rect(200,460,150,20), "hit_03"))
			AudioController.Play("hit_03");
		
		if (GUI.Button(new Rect(200,480,150,20), "hit_hammer_01"))
			AudioController.Play("hit_hammer_01");
		
		if (GUI.Button(new Rect(200,500,150,20), "hit_hammer_02"))
			AudioController.Play("hit_hammer_02");
		
		if (GUI.Button(new Rect(200,520,150,20), "hit_hammer_03"))
			AudioController.Play("hit_hammer_03");
		
		if (GUI.Button(new Rect(200,540,150,20), "hit_hammer_04"))
			AudioController.Play("hit_hammer_04");
		
		if (GUI.Button(new Rect(200,560,150,20), "hit_wood"))
			AudioController.Play("hit_wood");
		
		if (GUI.Button(new Rect(200,580,150,20), "metal_crash_01"))
			AudioController.Play("metal_crash_01");
		
		if (GUI.Button(new Rect(200,600,150,20), "metal_crash_02"))
			AudioController.Play("metal_crash_02");
		
		if (GUI.Button(new Rect(200,620,150,20), "metal_strike_01"))
			AudioController.Play("metal_strike_01");
		
		if (GUI.Button(new Rect(200,640,150,20), "metal_strike_02"))
			AudioController.Play("metal_strike_02");
		
		if (GUI.Button(new Rect(200,660,150,20), "metal_strike_03"))
			AudioController.Play("metal_strike_03");
		
		if (GUI.Button(new Rect(200,680,150,20), "metal_strike_04"))
			AudioController.Play("metal_strike_04");
		
		if (GUI.Button(new Rect(200,700,150,20), "metal_strike_05"))
			AudioController.Play("metal_strike_05");
		
		if (GUI.Button(new Rect(200,720,150,20), "metal_strike_06"))
			AudioController.Play("metal_strike_06");
		
		
		
		
		
		
		// FIRE & EXPLOSION
		GUI.Label(new Rect(400,350,150,30), "Fire");
		// Fire and Explosion share the x 400 column under the weapons; the Explosion label at y
		// 500 starts a second group of four.
		if (GUI.Button(new Rect(400,390,150,20), "burner_01"))
			AudioController.Play("burner_01");
		
		if (GUI.Button(new Rect(400,410,150,20), "burner_02"))
			AudioController.Play("burner_02");
		
		if (GUI.Button(new Rect(400,430,150,20), "burner_03"))
			AudioController.Play("burner_03");
		
		if (GUI.Button(new Rect(400,450,150,20), "burner_04"))
			AudioController.Play("burner_04");
		
		GUI.Label(new Rect(400,500,150,30), "Explosion");
		if (GUI.Button(new Rect(400,540,150,20), "explosion_01"))
			AudioController.Play("explosion_01");
		
		if (GUI.Button(new Rect(400,560,150,20), "explosion_02"))
			AudioController.Play("explosion_02");
		
		if (GUI.Button(new Rect(400,580,150,20), "explosion_03"))
			AudioController.Play("explosion_03");
		
		if (GUI.Button(new Rect(400,600,150,20), "explosion_04"))
			AudioController.Play("explosion_04");
		
		
		
		
		
		// ETC & CLICK
		GUI.Label(new Rect(600,300,150,30), "Etc & Click");
		// Ten buttons from y 340 to 540 under the Etc & Click label, all one-shots.
		if (GUI.Button(new Rect(600,340,150,20), "click_01"))
			AudioController.Play("click_01");
		
		if (GUI.Button(new Rect(600,360,150,20), "click_02"))
			AudioController.Play("click_02");
		
		if (GUI.Button(new Rect(600,380,150,20), "click_03"))
			AudioController.Play("click_03");
		
		if (GUI.Button(new Rect(600,400,150,20), "coins_thrown_01"))
			AudioController.Play("coins_thrown_01");
		
		if (GUI.Button(new Rect(600,420,150,20), "coins_thrown_02"))
			AudioController.Play("coins_thrown_02");
		
		if (GUI.Button(new Rect(600,440,150,20), "coins_thrown_03"))
			AudioController.Play("coins_thrown_03");
		
		if (GUI.Button(new Rect(600,460,150,20), "gadget_01"))
			AudioController.Play("gadget_01");
		
		if (GUI.Button(new Rect(600,480,150,20), "gadget_02"))
			AudioController.Play("gadget_02");
		
		if (GUI.Button(new Rect(600,500,150,20), "gadget_03"))
			AudioController.Play("gadget_03");
		
		if (GUI.Button(new Rect(600,520,150,20), "point_counter_01"))
			AudioController.Play("point_counter_01");
		
		// These run last and place their buttons from Screen.width and Screen.height on every
		// pass, so they follow window resizes.
		DrawGuiRightSide();
		DrawGuiBottom();
	}
	
	private void DrawGuiRightSide(){
		
		// Buttons start at y 50 and margin is the step down to the next one; x = Screen.width -
		// (width + 20) right-aligns each 300-wide button with a 20-pixel gap, so a 1280-wide
		// screen gives x 960.
		int buttonTopPos = 50;
		int margin = 35;
		int width = 300;
		
		if (!wasCategoryAdded){
			// The create button needs both conditions: no category made yet and a clip assigned.
			if (customAudioClip != null)
			if (GUI.Button(new Rect(Screen.width-(width+20),buttonTopPos,width,30), "Create new category with custom AudioClip")){
				// Creates the category, then adds the clip under "CustomAudioItem", the ID the
				// play and remove buttons use; both flags are set together, so the create button
				// is not drawn again.
				AudioCategory category = AudioController.NewCategory("Custom Category");
				AudioController.AddToCategory(category, customAudioClip, "CustomAudioItem");
				wasClipAdded = true;
				wasCategoryAdded = true;
			}
		}
		else{
			// Drawn whenever the category exists, including after the clip was removed, in which
			// case Play is still called with the same ID.
			if (GUI.Button(new Rect(Screen.width-(width+20),buttonTopPos,width,30), "Play custom AudioClip"))
				AudioController.Play("CustomAudioItem");
			if (wasClipAdded){
				// Remove sits one margin lower: 50 + 35 = 85.
				buttonTopPos += margin;
				if (GUI.Button(new Rect(Screen.width-(width+20),buttonTopPos,width,30), "Remove custom AudioClip")){
					// The flag clears only when RemoveAudioItem returns true, so after a failed
					// removal the button stays for another try.
					if (AudioController.RemoveAudioItem("CustomAudioItem"))
						wasClipAdded = false;
				}
			}
		}
		
		// Fixed at 130 so the gapless button keeps its place whether zero, one or two buttons were
		// drawn above it; those end at most at 85 + 30 = 115.
		buttonTopPos = 130;
		if (GUI.Button(new Rect(Screen.width-(width+20),buttonTopPos,width,30), "Play gapless audio loop")){
			// Stop(1f, 7f) is called on the object Play returns in the same click, so the stop
			// call is issued when the loop starts rather than from a later button.
			AudioController.Play("GaplessLoopTest").Stop(1f, 7f);
		}
		
	}
	
	private void DrawGuiBottom(){
		// Centred by taking half the screen width minus half the 300 width (1280 gives 490), and
		// set 40 from the bottom so the 30-high button leaves a 10-pixel gap.
		if (GUI.Button(new Rect(Screen.width/2-150,Screen.height-40,300,30), "Video tutorial & more info...")){
			// Hands the address to the platform through Application.OpenURL.
			Application.OpenURL("http://unity.clockstone.com");
		}
	}
	
	private void OnAudioCompleteleyPlayed(AudioObject audioObj){
		// Builds the log line from the object's audioID and the name of the clip on its audio
		// component; neither audio nor its clip is checked for null first.
		Debug.Log("Finished playing " + audioObj.audioID + " with clip " + audioObj.audio.clip.name);
	}
	
}
