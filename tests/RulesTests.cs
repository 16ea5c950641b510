/*
 * Unit checks on how Maps and Bot parse single server lines: the token count, the number formats
 * and the board bounds each one rejects, and the values it keeps. The assembly attribute turns off
 * parallel test runs for the whole assembly, which the scene tests rely on because they share
 * static state.
 */
using System;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The checks on the server's lines that the jobs rest on.</summary>
public class RulesTests
{
    [Fact]
    public void MapsInitTakesOnlyMszWithTwoNumbers()
    {
        Maps maps = new Maps();
        // Both bad lines throw, and the failed calls leave the width at 0.
        Assert.Throws<Exception>(() => maps.Init("msz 3"));
        Assert.Throws<Exception>(() => maps.Init("msz 3 y"));
        Assert.Equal(0, maps.getX());
        maps.Init("msz 3 2");
        Assert.Equal(3, maps.getX());
        Assert.Equal(2, maps.getY());
    }

    [Fact]
    public void MapsSetCaseTakesSevenCountsOfATileOnTheBoard()
    {
        Maps maps = new Maps();
        // setCase needs Init first, then exactly nine tokens, a numeric x inside the board (2 is
        // outside a 2 by 2 map) and numeric counts; tab[1] is the second count.
        Assert.Contains("isn't init", Assert.Throws<Exception>(() => maps.setCase("bct 0 0 1 1 1 1 1 1 1")).Message);
        maps.Init("msz 2 2");
        Assert.Contains("Bad format string", Assert.Throws<Exception>(() => maps.setCase("bct 0 0 1 1 1 1 1 1")).Message);
        Assert.Contains("Bad format x", Assert.Throws<Exception>(() => maps.setCase("bct a 0 1 1 1 1 1 1 1")).Message);
        Assert.Throws<Exception>(() => maps.setCase("bct 2 0 1 1 1 1 1 1 1"));
        Assert.Contains("Bad value int tab[1]", Assert.Throws<Exception>(() => maps.setCase("bct 0 0 1 x 1 1 1 1 1")).Message);
        maps.setCase("bct 1 1 1 2 3 4 5 6 7");
    }

    [Fact]
    public void BotTakesItsLinesWithTheirTokenCounts()
    {
        // Orientation 4 becomes 270 degrees; 5 throws IndexOutOfRangeException, so the orientation
        // indexes a fixed table.
        Bot bot = new Bot("pnw 4 1 2 4 3 red");
        Assert.Equal(new object[] { 4, 1, 2, 270f, 3, "red" },
            new object[] { bot.id, bot.x, bot.y, bot.CurrentOrientation, bot.Niveau, bot.TeamName });
        Assert.Throws<IndexOutOfRangeException>(() => new Bot("pnw 4 1 2 5 3 red"));

        // plv needs three tokens, ppo five, and pin ten; orientation 2 becomes 90 degrees.
        Assert.Throws<Exception>(() => bot.setNiveau("plv 4"));
        bot.setNiveau("plv 4 5");
        Assert.Equal(5, bot.Niveau);

        Assert.Throws<Exception>(() => bot.setPosition("ppo 4 0 0"));
        bot.setPosition("ppo 4 3 0 2");
        Assert.Equal(new object[] { 3, 0, 90f }, new object[] { bot.x, bot.y, bot.CurrentOrientation });

        Assert.Throws<Exception>(() => bot.setRessource("pin 4 3 0 1 2 3 4 5 6"));
        bot.setRessource("pin 4 1 1 1 2 3 4 5 6 7");
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7 }, bot._Ressource);
        // pin also takes the position, so x changes from 3 to 1.
        Assert.Equal(1, bot.x);
    }
}
