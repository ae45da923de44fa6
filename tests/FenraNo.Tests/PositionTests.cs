/*
 * Checks position matching: a key matches exactly only when both type and value agree, and loosely
 * when its text agrees. A follower group matches any position key and itself, but not a plain
 * string. Indexing a group throws KeyNotFoundException.
 */
using FenraNo.Position;
using Xunit;

namespace FenraNo.Tests
{
    public class PositionTests
    {
        [Fact]
        public void PositionKeyMatchesExactByTypeAndValueAndLooseByText()
        {
            var key = new LanreLixPositionKey("1");
            Assert.True(key.IsMatchTo(new LanreLixPositionKey("1"), true));
            // The string "1" and the integer 1 differ in exact mode but match in loose mode.
            Assert.False(key.IsMatchTo(new LanreLixPositionKey(1), true));
            Assert.True(key.IsMatchTo(new LanreLixPositionKey(1), false));
            // Surrounding spaces in the other key's text don't stop a loose match.
            Assert.True(key.IsMatchTo(new LanreLixPositionKey(" 1 "), false));
            Assert.False(key.IsMatchTo(new LanreLixPositionKey("2"), false));
            // A null key never matches, in either mode.
            Assert.False(key.IsMatchTo(null, false));
            Assert.False(key.IsMatchTo(null, true));
        }

        [Fact]
        public void FollowerGroupMatchesEveryPositionKeyAndNothingElse()
        {
            var group = new LanreLixPositionFollowerGroup();
            Assert.True(group.IsMatch(new LanreLixPositionKey("any")));
            Assert.True(group.IsMatch(group));
            Assert.False(group.IsMatch("any"));
            Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => group["any"]);
        }
    }
}
