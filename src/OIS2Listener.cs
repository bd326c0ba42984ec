/*
 * Downloads a semester's course timetable over HTTP, keeps the events held at one address, looks
 * up each event's registered group sizes and writes the result as JSON under the streaming assets
 * folder. updateCoursesInBuilding starts a chain of coroutines, each starting the next only on
 * success: academic year, then paged course batches, then one registration request per kept event,
 * then the file write. The academic year, the address and the kept event list are fields shared by
 * these steps, so batches can only be requested after the year is parsed. The serializable classes
 * mirror the JSON, so their field names must match its keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// JsonUtility cannot read a top-level JSON array, so GetAllCourses wraps each response as the
/// value of an array key to fill this list.
/// </summary>
[Serializable]
public class Timetables
{
    public List<Timetable> array;
}

[Serializable]
public class Timetable
{
    public string uuid;
    public TimetableInfo info;
    public List<CourseData> course_events;
}

[Serializable]
public class TimetableInfo
{
    public TimetableYear year;
}

[Serializable]
public class TimetableYear
{
    public string code;
}

[Serializable]
public class TimetableSemester
{
    public string code;
}

[Serializable]
public class Weekday
{
    public string code;
}

[Serializable]
public class AcademicYearData
{
    public TimetableYear academic_year;
}

[Serializable]
public class CourseData
{
    public CourseInfo info;
    public List<CourseEvents> events;
}

[Serializable]
public class CourseInfo
{
    public CourseTitle title;
    public string course_version_uuid;
}

[Serializable]
public class CourseTitle
{
    public string en;
    public string et;
}

[Serializable]
public class CourseEvents
{
    public EventLocation location;
    public EventTime time;
    public List<string> group_uuids;
    public EventType event_type;
}

[Serializable]
public class EventLocation
{
    public string address;
}

[Serializable]
public class EventTime
{
    public string begin_time;
    public Weekday weekday;
}

[Serializable]
public class EventType
{
    public string code;
}

[Serializable]
public class CourseGroups
{
    public List<CourseGroup> groups;
}

[Serializable]
public class CourseGroup
{
    public int current_size;
}

public class OIS2Listener : MonoBehaviour 
{
    /// <summary>
    /// Recreated on each updateCoursesInBuilding call; filterCourses appends to it and the
    /// registration step reads it once all batches are in.
    /// </summary>
    private List<Subject> eventsInBuilding;
    public AcademicYearData academicYear;
    private string address;
    private string timetablepath;
    public string URL = "https://timetable-api.example/";

    /// <summary>
    /// Calling again while an earlier chain runs replaces the list and address that the older
    /// coroutines also read.
    /// </summary>
    public void updateCoursesInBuilding(string address) {
        eventsInBuilding = new List<Subject>();
        this.address = address;
        StartCoroutine(updateAcademicYearInfo());
    }

    IEnumerator updateAcademicYearInfo()
    {
        using (UnityWebRequest webRequest = UnityWebRequest.Get(URL + "api/academic/year"))
        {
            yield return webRequest.SendWebRequest();
            // On failure nothing further is started, so no courses are fetched and no file is
            // written.
            if (webRequest.isNetworkError || webRequest.isHttpError)
            {
                Debug.Log("Couldnt get academic year info: " + webRequest.error);
            }
            else
            {
                academicYear = JsonUtility.FromJson<AcademicYearData>(webRequest.downloadHandler.text);
                StartCoroutine(GetAllCourses());
            }
        }
    }

    private IEnumerator GetAllCourses()
    {
        // Indexes start at 1 and step by 100, so batches start at 1, 101, 201 and so on.
        int batchSize = 100;
        int courseGettingIndex = 1;

        while (true)
        {
            YearData body = SetTimetablePostRequestBody(courseGettingIndex, batchSize);
            UnityWebRequest request = SetRequestSettings(body);
            // The next loop asks for the following 100.
            courseGettingIndex = courseGettingIndex + batchSize;

            yield return request.SendWebRequest();
            // A failed batch ends the download, so no timetable with a batch missing is saved.
            if (request.isNetworkError || request.isHttpError)
            {
                Debug.Log("Error near getting courses: " + request.error);
                request.Dispose();
                yield break;
            }
            else
            {
                Timetables timetable = JsonUtility.FromJson<Timetables>("{ \"array\": " + request.downloadHandler.text + "}");
                request.Dispose();
                filterCourses(timetable.array);

                // The loop ends only on an empty batch, which has already gone through
                // filterCourses without adding anything.
                if (timetable.array.Count == 0)
                {
                    break;
                }
            }
        }

        Debug.Log("downloading and filtering lessons completed");

        // Reached only after the empty batch, so every kept event is in eventsInBuilding before
        // registrations are fetched.
        StartCoroutine(GetNumberOfStudentsRegisteredToEvents());
    }

    private void filterCourses(List<Timetable> timetables)
    {
        foreach(Timetable timetable in timetables)
        {
            foreach(CourseData course in timetable.course_events)
            {
                foreach(CourseEvents e in course.events)
                {
                    // Any address that contains the building string counts, but not a longer street
                    // number that starts with the same digits.
                    if(e.location.address != null && Regex.IsMatch(e.location.address, Regex.Escape(address) + @"(?!\d)"))
                    {
                        // Both the event and its course are passed, since the entry takes its
                        // time, place and groups from the event and its titles and version id from
                        // the course.
                        addEventToList(e, course);
                    }
                }
            }
        }
    }

    // Saves each event uuid with the corresponding number of students in file.
    // Unity version used (2019.4.18) does not support HTTPRequests in static methods. Because of that, all events are iterated with same method.
    private IEnumerator GetNumberOfStudentsRegisteredToEvents() 
    {
        TimetableJson timetable = new TimetableJson();

        // Requests run one at a time, each waiting for the previous to finish; a failed request
        // skips only that subject.
        foreach (Subject sub in eventsInBuilding)
        {
            using (UnityWebRequest webRequest = UnityWebRequest.Get(URL + "api/registrations/courses/" + sub.course_version_uuid))
            {
                yield return webRequest.SendWebRequest();
                if (webRequest.isNetworkError || webRequest.isHttpError)
                {
                    Debug.Log("Couldnt get academic year info: " + webRequest.error);
                }
                else
                {
                    CourseGroups groups = JsonUtility.FromJson<CourseGroups>(webRequest.downloadHandler.text);

                    if(groups != null)
                    {
                        // One entry per group: each its own copy of the event with that group's size.
                        foreach(CourseGroup singleGroup in groups.groups)
                        {
                            // A JSON round trip makes a separate copy, so setting students leaves
                            // sub unchanged; e.g. groups of 30 and 12 give two entries with 30 and
                            // 12.
                            Subject groupSub = JsonUtility.FromJson<Subject>(JsonUtility.ToJson(sub));
                            groupSub.students = singleGroup.current_size;
                            timetable.Add(groupSub);
                        }
                    }
                    
                }
            }
        }

        // Written even if some registration requests failed; those subjects are simply absent from
        // the file.
        SaveTimetableToFile(timetable);
    }

    private void SaveTimetableToFile(TimetableJson timetable) {
        Debug.Log(JsonUtility.ToJson(timetable));
        timetablepath = Application.streamingAssetsPath + "/timetable_new2.json";
        // CreateDirectory does nothing if the folder exists, and WriteAllText replaces any earlier
        // file at that path.
        Directory.CreateDirectory(Application.streamingAssetsPath);
        File.WriteAllText(timetablepath, JsonUtility.ToJson(timetable));
        Debug.Log("Timetable file update completed");
    }

    private void addEventToList(CourseEvents e, CourseData c)
    {
        Subject sub = new Subject();

        sub.start = e.time.begin_time;
        // A weekday code that is not an integer makes Parse throw, which stops the GetAllCourses
        // coroutine before the file is written.
        sub.weekday = Int32.Parse(e.time.weekday.code);
        sub.room = e.location.address;
        sub.en = c.info.title.en;
        sub.et = c.info.title.et;
        sub.course_version_uuid = c.info.course_version_uuid;
        sub.group_uuids = e.group_uuids;
        sub.type = e.event_type.code;

        eventsInBuilding.Add(sub);
    }

    UnityWebRequest SetRequestSettings(YearData body)
    {
        var jsonTextFileBytes = new UploadHandlerRaw(Encoding.UTF8.GetBytes(JsonUtility.ToJson(body)));
        // The empty form body is replaced by the raw UTF-8 JSON upload handler, so the body goes
        // out as JSON; the caller disposes the request.
        var request = UnityWebRequest.Post(URL + "api/timetable", string.Empty);
        request.uploadHandler = jsonTextFileBytes;
        request.uploadHandler.contentType = "application/json";
        request.SetRequestHeader("Content-Type", "application/json");
        request.SetRequestHeader("Accept", "application/json");
        return request;
    }

    YearData SetTimetablePostRequestBody(int startIndex, int batchSize)
    {
        var filter = new YearDataFilter();
        // Needs academicYear, which updateAcademicYearInfo sets before it starts GetAllCourses.
        filter.academic_year = academicYear.academic_year.code;
        filter.semester = "spring";
        filter.timetable_type = "1";

        var data = new YearData() { filter = filter, start = startIndex, take = batchSize };
        return data;
    }

    /// <summary>
    /// Serialized by JsonUtility into the POST body, so these field names become the JSON keys
    /// filter, start and take.
    /// </summary>
    [Serializable]
    protected class YearData
    {
        public YearDataFilter filter;
        public int start;
        public int take;
    }

    [Serializable]
    protected class YearDataFilter
    {
        public string academic_year;
        public string semester;
        public string timetable_type;
    }
}
