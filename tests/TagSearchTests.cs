/*
 * Drives TagGroup searches over scene objects built with TaggableObject components and collects
 * every engine log line in a list, so tests can compare the logged output exactly. The constructor
 * gives each test its own group and log sink, and Dispose sends output back to the console.
 * Condition adds a search condition through the group and then edits the last entry.
 * RunSearchQuery fills searchResults and logs either one entry per match or a single no-matches
 * warning.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Is = SearchParameters.SearchBooleans;
using By = SearchParameters.SearchValues;

public class TagSearchTests : IDisposable
{
	readonly List<string> log = new List<string>();
	readonly TagGroup group;

	public TagSearchTests()
	{
		EngineDriver.Reset();
		// Every engine log line lands in log, and the tests compare it message for message.
		EngineDriver.Output = log.Add;
		group = ScriptableObject.CreateInstance<TagGroup>();
	}

	public void Dispose()
	{
		EngineDriver.Output = Console.WriteLine;
	}

	static TaggableObject Tagged(string name, params TagElement[] tags)
	{
		var obj = new GameObject(name).AddComponent<TaggableObject>();
		obj.tags.AddRange(tags);
		return obj;
	}

	SearchParameters Condition(By value, Is boolean)
	{
		group.AddSearchCondition();
		// AddSearchCondition takes no arguments, so the new condition is fetched as the last list
		// entry before its fields are set.
		SearchParameters condition = group.searchParametersList[group.searchParametersList.Count - 1];
		condition.searchValue = value;
		condition.searchBoolean = boolean;
		return condition;
	}

	[Fact]
	public void SearchLogsEachActiveObjectThatMeetsEveryCondition()
	{
		TaggableObject bird = Tagged("Bird", new TagElement("Bird", 2) { Color = Color.red });
		Tagged("Rock", new TagElement("Rock", 2));
		// An inactive object with a matching tag must stay out of the results.
		Tagged("Hidden", new TagElement("Bird", 2)).gameObject.SetActive(false);
		Condition(By.ID, Is.Is).searchInt = 2;
		Condition(By.Name, Is.IsNot).searchString = "Rock";

		group.RunSearchQuery();

		Assert.Equal(new[] { bird }, group.searchResults);
		// The logged format is the object name, then one line per tag: its index counted from 1,
		// ID, name and colour as hex RGB.
		Assert.Equal(new[] { "Log: Bird\nTag 1 || ID: 2 || Name: Bird || Color(HEX): FF0000\n" }, log);
	}

	[Fact]
	public void ANewConditionFindsANewTag()
	{
		group.AddNewTag();
		TaggableObject obj = Tagged("Tree", group.tagElementList[0]);
		group.AddSearchCondition();

		group.RunSearchQuery();

		Assert.Equal(new[] { obj }, group.searchResults);
		// A tag from AddNewTag starts as ID 0, name Default and white, and an untouched condition
		// matches it.
		Assert.Equal(new[] { "Log: Tree\nTag 1 || ID: 0 || Name: Default || Color(HEX): FFFFFF\n" }, log);
	}

	/// <summary>
	/// Each row is checked against searchInt 3, searchString "Rock" and searchColor red, which the
	/// theory sets on its single condition.
	/// </summary>
	public static TheoryData<By, Is, TagElement[], bool> Conditions = new TheoryData<By, Is, TagElement[], bool>
	{
		// any of the object's tags may hold the value
		{ By.ID, Is.Is, new[] { new TagElement("A", 1), new TagElement("B", 3) }, true },
		{ By.Name, Is.IsNot, new[] { new TagElement("Rock", 1) }, false },
		// colours compare as RGB only
		{ By.Color, Is.Is, new[] { new TagElement("A", 1) { Color = new Color(1, 0, 0, 0.5f) } }, true },
		// a colour written to the field alone does not count
		{ By.Color, Is.Is, new[] { new TagElement("A", 1) { color = Color.red } }, false },
		// an object without tags holds no value
		{ By.Name, Is.IsNot, new TagElement[0], true },
	};

	[Theory]
	[MemberData(nameof(Conditions))]
	public void AConditionChecksTheObjectsTags(By value, Is boolean, TagElement[] tags, bool matches)
	{
		Tagged("Obj", tags);
		SearchParameters condition = Condition(value, boolean);
		condition.searchInt = 3;
		condition.searchString = "Rock";
		condition.searchColor = Color.red;

		group.RunSearchQuery();

		Assert.Equal(matches ? 1 : 0, group.searchResults.Count);
	}

	[Theory]
	[InlineData(2, "Nest")]
	[InlineData(5, "Bird")]
	public void OneFailedConditionRejectsTheObjectAndNoMatchesIsLogged(int id, string name)
	{
		Tagged("Bird", new TagElement("Bird", 2));
		// With ID 2 and name Nest, or ID 5 and name Bird, just one of the two conditions fails,
		// and that alone rejects the bird.
		Condition(By.ID, Is.Is).searchInt = id;
		Condition(By.Name, Is.Is).searchString = name;

		group.RunSearchQuery();

		Assert.Empty(group.searchResults);
		Assert.Equal(new[] { "Warning: No Matches" }, log);
	}

	[Fact]
	public void EachRunStartsFromNoResults()
	{
		Tagged("Bird", new TagElement("Bird", 2));
		group.RunSearchQuery();
		// This condition matches nothing, so Bird from the first run must not remain in
		// searchResults.
		Condition(By.ID, Is.Is).searchInt = 7;

		group.RunSearchQuery();

		Assert.Empty(group.searchResults);
	}
}
