/*
 * Drives the side menu, the town talk list and the option questions through scripted input,
 * checking flags, save fields and printed text after each step. Each test opens a Play in a using
 * block and calls Field() before driving it. Do runs its commands in order. Look holds the visible
 * text, and Printed returns what one command printed. Start() relaunches, so a check after it
 * shows only what persisted.
 */
using UnityEngine;
using Xunit;

public class SettingsTests {
	[Fact]
	public void TheSideMenuSetsVolumeLevelsHidesAndOpensThePrivacyPage(){
		using(Play p = new Play()){
			// Two presses of the volume button move flag 8392 to 1 and then back to 0, so the
			// button toggles the flag.
			p.Field().Do("press sub_menu_base", "press btn_volume");
			Assert.Equal(1, Data.GetFlag(8392));
			p.Do("press sub_menu_base", "press btn_volume");
			Assert.Equal(0, Data.GetFlag(8392));
			// Two BGM-up presses and one SE-down press give 7 and 4, so both levels started at 5.
			// The status line must show the same numbers.
			p.Do("press sub_menu_base", "press btn_BGMUP", "press btn_BGMUP", "press btn_SEDOWN");
			Assert.Equal(7, Data.sd.etc[20]);
			Assert.Equal(4, Data.sd.etc[21]);
			Assert.Contains("Music：7       Sound：4", p.Look);
			// One step back each way gives 7 - 1 = 6 and 4 + 1 = 5.
			p.Do("press btn_BGMDOWN", "press btn_SEUP");
			Assert.Equal(6, Data.sd.etc[20]);
			Assert.Equal(5, Data.sd.etc[21]);
			Assert.Contains("open: http://studio.example/privacy-policy.html", p.Printed("press Button_Privacy_Policy"));
			// btn_zoom hides the menu, so the swipe leaves PosX at 46.
			p.Do("press sub_menu_base", "press btn_zoom", "swipe right");
			Assert.Equal(46, Data.PosX);//隠している間は歩けない
			// The hidden state does not survive the relaunch. After a tap, the same right swipe
			// moves from 46 to 47.
			p.Start();
			p.Do("tap", "swipe right");
			Assert.Equal(47, Data.PosX);
		}
	}

	[Fact]
	public void TheTownTalkSavesSharesAndSwitchesTheBattleEffects(){
		using(Play p = new Play()){
			p.Field().Do("swipe right", "press talk_button");
			// Gold is set before list 4 saves, so the relaunch below can only read 1234 if the
			// save stored it.
			Data.sd.gold = 1234;
			p.Do("list 4");
			Assert.Contains("share: ", p.Printed("list 5"));
			// list 6 sets flag 8394 and leaves the state at MENU_1 rather than closing the talk.
			p.Do("list 6");
			Assert.Equal(1, Data.GetFlag(8394));
			Assert.Equal(STATE.MENU_1, Data.is_state);
			p.Do("quit");
			p.Start();
			Assert.Equal(1234u, Data.sd.gold);
		}
	}

	[Fact]
	public void TheOptionQuestionsGoBackToTheTitleStartANewJourneyAndOpenTheStore(){
		using(Play p = new Play()){
			// Each NO moves on to the next question in a fixed order: title, new journey, store,
			// and then the language switch.
			p.Field().Do("swipe right", "press sub_menu_base", "press sub_menu_option");
			Assert.Contains("Back to the title?", p.Look);
			p.Do("press NO_button");
			Assert.Contains("Start a new journey?", p.Look);
			p.Do("press NO_button");
			Assert.Contains("Open the store page?", p.Look);
			Assert.Contains("open: https://play.google.com/store/apps/details?id=com.example.game", p.Printed("press YES_button"));
			p.Taps();
			Assert.Equal(STATE.FIELD, Data.is_state);
			// NO and then YES accepts the new journey. This sets etc[0] to 1 and shows the
			// opening, and the same session can still walk.
			p.Do("press sub_menu_base", "press sub_menu_option", "press NO_button", "press YES_button");
			Assert.Equal(1, Data.sd.etc[0]);
			Assert.Contains("Good morning. I am Tista your guide.", p.Look);
			p.Field().Do("swipe right");//同じ起動のまま歩ける
			Assert.Equal(47, Data.PosX);
			p.Start();
			p.Do("tap");
			Data.sd.gold = 5;
			// After the relaunch, YES on the first question goes back to the title. gold reads 0
			// and PosX is back at 46.
			p.Do("press sub_menu_base", "press sub_menu_option", "press YES_button");
			Assert.Equal(0, Data.sd.etc[0]);//セーブは消えた
			Assert.Equal(0u, Data.sd.gold);
			Assert.Equal(46, Data.PosX);
		}
	}

	[Fact]
	public void TheLanguageSwitchQuitsIntoTheOtherLanguageAndEscapeAsksToQuit(){
		using(Play p = new Play()){
			p.Field().Do("key escape");
			Assert.Contains("Quit the game?", p.Look);
			p.Do("press NO_button");
			p.Taps();
			Assert.False(Host.quit);
			// Three NOs skip the title, journey and store questions to reach the language switch.
			// YES there sets Host.quit.
			p.Do("press sub_menu_base", "press sub_menu_option", "press NO_button", "press NO_button", "press NO_button");
			Assert.Contains("Switch the language?", p.Look);
			p.Do("press YES_button");
			Assert.True(Host.quit);
			p.Start();
			Assert.Contains("おかえりなさい。", p.Look);
			// After the relaunch in the other language, Escape and YES still set Host.quit.
			p.Do("tap", "key escape", "press YES_button");
			Assert.True(Host.quit);
		}
	}
}
