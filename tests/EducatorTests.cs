/*
 * Runs the scene and checks educators against a timetable.json written under the data folder. A
 * lesson starting now in room 1037 should bring an educator to that room's seat, where it sits
 * with a standing animation playing, stays for the lesson, then leaves and is deactivated. Other
 * tests check that a second educator sent to a taken seat ends at a Despawn, that the scene runs
 * without a timetable, that travel times are appended to time.txt, and how rooms per weekday and
 * start times are read. Lessons exist only on weekdays, so checks branch on whether the local date
 * is a weekend, when nobody may spawn.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class EducatorTests : SceneTest
{
    /// <summary>
    /// Reads the local clock, so which assertions run depends on the day the tests are run.
    /// </summary>
    static bool weekend => DateTime.Now.DayOfWeek == DayOfWeek.Saturday || DateTime.Now.DayOfWeek == DayOfWeek.Sunday;

    // Today's rooms; on a weekend every weekday gets them, and still none may be picked.
    static string timetable(params string[] starts)
    {
        var day = new Day();
        day.getRoom("1037").subjects.AddRange(starts.Select(s => new Subject { start = s }));
        // DayOfWeek values 1 to 5 are Monday to Friday, so on a weekend the same rooms are listed
        // under every weekday and none of them is today.
        var days = weekend ? Enumerable.Range(1, 5).Select(d => (DayOfWeek)d) : new[] { DateTime.Now.DayOfWeek };
        // Keys are day names such as "Monday", and each one maps to the same Day object.
        return JsonUtility.ToJson(days.ToDictionary(d => d.ToString(), d => day));
    }

    [Fact]
    public void AnEducatorTeachesTheLessonStartingNowAndLeaves()
    {
        var now = DateTime.Now;
        Directory.CreateDirectory(Path.Combine(data, "data"));
        // Two lessons: one starting this minute, written with the " UTC+2" suffix (as in "14:05
        // UTC+2"), and one a minute later without the suffix.
        File.WriteAllText(Path.Combine(data, "data", "timetable.json"), timetable(now.ToString("HH:mm") + " UTC+2", now.AddMinutes(1).ToString("HH:mm")));
        startScene();
        var seat = find<Room>("1037").educatorSeat;
        var educator = seat.educator;
        if (weekend)
        {
            Engine.Advance(120);
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<Actor>());
            return;
        }
        Assert.NotNull(educator);
        while (!seat.actorHasSatDown && Time.time < 100) Engine.Step(0.05f);
        Assert.True(seat.actorHasSatDown);
        Assert.False(educator.enabled);
        Assert.True(Vector3.Distance(educator.transform.position, seat.transform.position) < 1);
        var animation = seat.GetComponent<Animation>();
        Assert.Contains(new[] { "EducatorStandingAnimation", "EducatorStandingAnimation2", "EducatorStandingAnimation3" }, animation.IsPlaying);
        // Well into the lesson the same educator still holds the seat; 15 more and it is enabled
        // again, and the seat names another educator or none.
        Engine.Advance(5390, 0.5f);
        Assert.Same(educator, seat.educator);
        Engine.Advance(15);
        Assert.True(educator.enabled);
        Assert.NotSame(educator, seat.educator);
        Engine.Advance(100);
        Assert.False(educator.gameObject.activeSelf);
    }

    [Fact]
    public void ASecondEducatorForATakenSeatGoesToADespawn()
    {
        startScene();
        var schedule = find<ScheduleChecking>("Passivescripts");
        var spawn = find<Spawnpoint>("SpawnWest");
        schedule.SpawnEducator("1037", spawn);
        // Both educators are sent to room 1037 from SpawnWest; only one can hold the seat, and the
        // other must be routed to a Despawn.
        schedule.SpawnEducator("1037", spawn);
        var seat = find<Room>("1037").educatorSeat;
        var educators = UnityEngine.Object.FindObjectsOfType<Actor>();
        Assert.Equal(2, educators.Length);
        Assert.Same(seat, seat.educator.getPath().getEndDestination());
        Assert.IsType<Despawn>(educators.Single(e => e != seat.educator).getPath().getEndDestination());
    }

    [Fact]
    public void WithoutTimetableNoEducatorSpawns()
    {
        startScene();
        Engine.Advance(120);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<Actor>());
        Assert.DoesNotContain(logs, l => l.Contains("Exception"));
    }

    [Fact]
    public void TravelTimesAreAppendedToTimeTxt()
    {
        startScene();
        var manager = find<RoomManager>("Passivescripts");
        manager.WriteResult(12.5f, "1037");
        manager.WriteResult(3f, "2030");
        // Each call adds one "time; room" line, and as the expected lines show, 3f is written as
        // "3" and 12.5f as "12.5".
        Assert.Equal(new[] { "12.5; 1037", "3; 2030" }, File.ReadAllLines(Path.Combine(data, "Data", "time.txt")));
    }

    [Fact]
    public void OnlyWeekdaysHaveRooms()
    {
        var t = new TimetableJson();
        var days = new[] { t.Monday, t.Tuesday, t.Wednesday, t.Thursday, t.Friday };
        foreach (var day in days) day.getRoom("1037");
        // Assert.Same shows that getRoomsOfDay hands back each weekday's own Rooms collection, not
        // a copy.
        for (int d = 1; d <= 5; d++) Assert.Same(days[d - 1].Rooms, t.getRoomsOfDay((DayOfWeek)d));
        Assert.Empty(t.getRoomsOfDay(DayOfWeek.Saturday));
        Assert.Empty(t.getRoomsOfDay(DayOfWeek.Sunday));
    }

    [Fact]
    public void StartTimesAreReadUpToTheFirstSpace()
    {
        // On a weekend the timetable has no entry for today, so no room has any times.
        var times = new SubjectType().RoomToTimeReturner(timetable("08:15 UTC+2", "09:30"));
        if (weekend) Assert.Empty(times);
        else Assert.Equal(new[] { "08:15", "09:30" }, times["1037"]);

        var room = new RoomData("1037");
        room.subjects.AddRange(new[] { new Subject { start = "10:15" }, new Subject { start = "09:15 UTC+2" } });
        // A subject stored as "10:15" is not found for "10:15 UTC+2", and the earlier "09:15
        // UTC+2" lesson is not returned in its place.
        Assert.Null(room.getSubjectAt("10:15 UTC+2"));
        var lesson = new Subject { start = "14:15 UTC+2" };
        room.subjects.Add(lesson);
        Assert.Same(lesson, room.getSubjectAt("14:15 UTC+2"));
        // The lesson at the asked time, not an earlier one.
        room.subjects.Insert(0, new Subject { start = "08:15 UTC+2" });
        Assert.Same(lesson, room.getSubjectAt("14:15 UTC+2"));
    }
}
