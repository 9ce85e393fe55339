/*
 * Checks that a typed nickname is shown cleaned and marked while the chat line keeps it as typed,
 * and that Clean masks bad words.
 */
using UnityEngine.UI;
using Xunit;

namespace Tests {
	public class TextFilterTests : DemoTest {
		[Fact]
		public void TypedNicknameIsCleanedAndMarkedWhenShort() {
			Demo();
			UIHost.Type("Nickname", "x,'  \"y");
			// One step lets the typed value reach the shown texts.
			UnityEngine.Host.Step();
			Assert.Contains("nick >[[ x y ]]<\nchat x,'  \"y", UIHost.Texts());
		}

		[Fact]
		public void CleanReplacesBadWordsAndKeepsCleanTextAsTyped() {
			Assert.Equal("Hello, Bobby!", "Hello, Bobby!".Clean("♥"));
			Assert.Equal("you  ♥   ♥  of", "you bitch fuuuk off".Clean("♥"));
			Assert.Equal("Helo  ♥ ", "Hello, asshole!".Clean("♥"));
			Assert.Equal("a  ♥ k", "a f.uuu.ck".Clean("♥"));
		}
	}
}
