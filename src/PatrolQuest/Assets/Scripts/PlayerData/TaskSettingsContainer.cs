/*
 * Describes one task's entry as a level list item (ID, label, track, map icon and unlock
 * threshold). It loads the matching TaskSettings asset from Resources by ID and can merge both
 * sources into a TaskTemplate.
 */
namespace DRARITEC.PatrolQuest.Assets.Scripts.PlayerData {
    using Managers.LocationManagement;
    using UnityEngine;
    
    [System.Serializable]
    public class TaskSettingsContainer {
	    [SerializeField][Header("Номер задания")]
	    private int _levelID = 1;
	    [Header("Краткое описание/название")]
	    [SerializeField] private string _description = "Some Description";
	    [SerializeField][Header("Тип трассы")]
	    private LocationTypes _track;
	    [Header("Иконка на карте")]
	    [SerializeField] private Sprite _taskIcon;
	    [SerializeField][Header("Задание после которого разблокируется это задание")]
	    private int _taskCountUnlock;
	    
	    public int LevelID {
		    get { return _levelID; }
	    }
	    public string Description {
		    get { return _description; }
	    }

	    public LocationTypes Track {
		    get { return _track; }
	    }

	    public Sprite TaskIcon {
		    get { return _taskIcon; }
	    }

	    public int TaskCountUnlock {
		    get { return _taskCountUnlock; }
	    }

	    public TaskSettings LoadSettings () {
		    // For a LevelID of 3, this gives "Settings/Tasks/Task_3_Settings". Resources.Load
		    // returns null when no asset exists at that path.
		    var loadString = $"Settings/Tasks/Task_{LevelID}_Settings";
		    return Resources.Load<TaskSettings>(loadString);
	    }

	    public TaskTemplate ConvertToTaskTemplate() {
		    TaskTemplate template = new TaskTemplate();
		    TaskSettings loadedSettings = LoadSettings();
		    // The loaded asset is copied first and this container second. Where both have a field
		    // with the same normalized name, the container's value overwrites the asset's. A
		    // missing asset leaves loadedSettings null, and this copy then fails.
		    TaskSettings.CopyMatchedFields(template,loadedSettings);
		    TaskSettings.CopyMatchedFields(template,this);
		    return template;
	    }
    }
}
