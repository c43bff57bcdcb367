/*
 * Holds the game's tunable values in one editor-created asset. These cover timings, camera
 * field-of-view values, minigame parameters, brush and trail colours, video file names and the
 * nested sound and music lookup settings. Each value is a private serialized field edited in the
 * inspector, grouped under Header or CustomHeader labels, and read at runtime through a matching
 * get-only property. Most properties return the stored value as is. The freezing win threshold is
 * clamped to 0..1, and the wind and light speeds are converted from percent to fractions by
 * multiplying by 0.01. No member of the class assigns to its fields after their initializers.
 */
using System.Collections.Generic;
using UnityEngine;
using DRARITEC.PatrolQuest.Assets.Scripts.Configs.Settings;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Configs
{
    /// <summary>
    /// CreateAssetMenu adds an entry at this path under the editor's Assets &gt; Create menu, which
    /// creates a file named GlobalConfig.asset; the class is sealed and has no setters, so
    /// instances are configured through serialized data.
    /// </summary>
    [CreateAssetMenu(fileName = "GlobalConfig.asset", menuName = "DRARITEC/PatrolQuest/GlobalConfig")]
    public sealed class GlobalConfig : ScriptableObject
    {
        #region configs
        /// <summary>
        /// Defaults to false unless the asset sets it. Its header asks whether parental control
        /// must be passed before an ad is shown from a banner, and the class exposes the flag
        /// through IsParentalControllingBanner.
        /// </summary>
        [Header("Проходим ли род.контроль перед просмотром рекламы с банера")]
        [SerializeField]
        private bool _isParentalControllingBanner;

        /// <summary>
        /// Nested settings group labelled with CustomHeader, which carries a header and a tooltip
        /// in one attribute instead of separate Header and Tooltip attributes; every nested
        /// settings object below is labelled the same way.
        /// </summary>
        [CustomHeader("Настройки загрузочного логотипа", "Позволяет настроить экран i-mult")]
        [SerializeField]
        private LogoManagerSettings _logoManagerSettings;

        [CustomHeader("Настройки локаций", "Скорость перемещения слоёв локации")]
        [SerializeField]
        private LocationsSettings _locationsSettings;

        /// <summary>
        /// Character types available from the start; StartCharacters hands out this same list
        /// object rather than a copy.
        /// </summary>
        [Header("Настройка стартовых персонажей")]
        [Tooltip("Добавить доступных со старта персонажей")]
        [SerializeField]
        private List<CharacterTypes> _startCharacters;

        /// <summary>
        /// Stored as an int with a default of 30; nothing here validates it, so a zero or negative
        /// value in the asset passes through TargetFrameRate unchanged.
        /// </summary>
        [Header("Настройка FPS")]
        [SerializeField]
        private int _targetFrameRate = 30;

        /// <summary>
        /// Default 6. According to its tooltip, the rating request popup follows completion of the
        /// level with this number, and also the first purchase; the class itself only stores the
        /// number.
        /// </summary>
        [Header("Настройки попапа запроса отзыва")]
        [Tooltip("Номер уровня после прохождения которого инициируется попап (так же спрашиваем после первой покупки)")]
        [SerializeField]
        private int _ratingRequestLevelID = 6;

        /// <summary>
        /// Two independent rank-window timings that both default to 2: how long the new-rank effect
        /// is shown, and the pause before the rank change is visualised.
        /// </summary>
        [Header("Настройки окна рангов")]
        [Tooltip("Время показа эффекта нового ранга")]
        [SerializeField]
        private float _newRankDisplayTime = 2f;

        [Tooltip("Время паузы перед визуалиацией смены ранга")]
        [SerializeField]
        private float _rankChangeFXDelayTime = 2f;

        /// <summary>
        /// Delay for the sound that accompanies the opened character selection window, default 2.5.
        /// </summary>
        [Header("Настройки окна выбора персонажей")]
        [Tooltip("Время задержки звукового сопровождения открытого окна")]
        [SerializeField]
        private float _characterSelectionWindowAudioDelay = 2.5f;

        /// <summary>
        /// Map animation timings start here: a rotation from one point to another takes 2 by
        /// default, and a map piece rises and sets in 0.4 each.
        /// </summary>
        [Header("Настройки карты")]
        [Tooltip("Время за которое карта вращается от A до B")]
        [SerializeField]
        private float _mapRotationTime = 2f;

        [Tooltip("Время за которое кусок карты поднимается")]
        [SerializeField]
        private float _mapRiseTime = 0.4f;

        [Tooltip("Время за которое кусок карты опускается")]
        [SerializeField]
        private float _mapSetTime = 0.4f;

        /// <summary>
        /// Has no initializer, so this pause before the character selection screen is 0 unless the
        /// asset sets it; the same holds for _mapTimeToCameraAnimation below.
        /// </summary>
        [Tooltip("Время паузы перед входом на экран выбора персонажей")]
        [SerializeField]
        private float _mapTimeToCharacterSelectionWindow;

        [Tooltip("Время паузы перед анимацией камеры")]
        [SerializeField]
        private float _mapTimeToCameraAnimation;

        /// <summary>
        /// Camera animation defaults to 0.2 and the change of the view outside the window to 0.5.
        /// </summary>
        [Tooltip("Время анимации камеры")]
        [SerializeField]
        private float _mapCameraAnimationTime = 0.2f;

        [Tooltip("Время за которое происходит изменение вида за окном")]
        [SerializeField]
        private float _mapBackgroundAnimationTime = 0.5f;

        /// <summary>
        /// Held as an int, so the time the parental control button must be held can only take whole
        /// values; default 2.
        /// </summary>
        [Header("Настройки магазина")]
        [Tooltip("Время удерживания кнопки родительского контроля")]
        [SerializeField]
        private int _parentalControlUnlockTime = 2;

        /// <summary>
        /// Extra distance, default 2, added to the point where braking starts before a minigame, as
        /// its tooltip describes.
        /// </summary>
        [Header("Настройка дополнительного оффсета расстояния до миниигр")]
        [Tooltip("Добавленное расстояния начала торможения перед миниигрой")]
        [SerializeField]
        private float _minigameTriggerAdditionalOffset = 2f;

        /// <summary>
        /// Per-minigame help delays live in this nested object, while the delay before the very
        /// first help is the separate _firstHelpStartDelay field further down.
        /// </summary>
        [CustomHeader("Настройки помощи", "Время задержки перед запуском помощи для конкретной мини-игры")]
        [SerializeField]
        private MinigameHelpSettings _minigameHelpSettings;

        /// <summary>
        /// Number of segments passed between minigames, default 2; as an int it cannot express a
        /// fractional spacing.
        /// </summary>
        [Header("Настройки миниигр")]
        [Tooltip("Количество пройденных сегментов между мини-играми")]
        [SerializeField]
        private int _segmentsBetweenMinigames = 2;

        /// <summary>
        /// How long the character selection window stays visible when the character is chosen
        /// automatically, default 0.5.
        /// </summary>
        [Tooltip("Время просмотра окна выбора персонажей на игру при автовыборе персонажа")]
        [SerializeField]
        private float _gameCharacterSelectionWindowTime = 0.5f;

        /// <summary>
        /// This wait and _timeToVictoryWindows below both default to 2. This one runs from the
        /// characters stopping before a minigame to the selection window, and the other from
        /// stopping at level end to the victory windows.
        /// </summary>
        [Tooltip("Время после остановки персонажей перед минигрой до появления окна выбора персонажей")]
        [SerializeField]
        private float _timeToPlayerSelection = 2f;

        [Tooltip("Время после остановки персонажей в конце уровня до появления победных окон")]
        [SerializeField]
        private float _timeToVictoryWindows = 2f;

        /// <summary>
        /// This field and the two chase fields below have no leading underscore, unlike their
        /// neighbours; they are read through MinigameSlowlyTime, ChaseExitTime and ChaseFollowTime.
        /// The normal minigame duration defaults to 18.
        /// </summary>
        [Tooltip("Нормальное время выполнения миниигры")]
        [SerializeField]
        private float minigameSlowlyTime = 18f;

        /// <summary>
        /// The chase object's exit time after the minigame is created defaults to 2, and the follow
        /// value below defaults to 0.5.
        /// </summary>
        [Tooltip("Время ухода объекта погони после создания миниигры")]
        [SerializeField]
        private float chaseExitTime = 2f;

        [Tooltip("Минимальное положение объекта погони к персонажам")]
        [SerializeField]
        private float chaseFollowTime = 0.5f;

        /// <summary>
        /// Given in seconds according to its tooltip: the delay before the first help appears,
        /// default 1.
        /// </summary>
        [Tooltip("показать первую помощь с задержкой в секундах")]
        [SerializeField]
        private float _firstHelpStartDelay = 1f;

        /// <summary>
        /// Range(0f,1f) limits the inspector slider to 0..1, and FreezingGameWinConditionValue
        /// clamps again, so a value written to the asset by other means still reads back in range.
        /// Default 0.9, the share of the symbol that must be painted to win according to its
        /// tooltip.
        /// </summary>
        [Header("Настройки миниигр типа \"Закраска\"")]
        [SerializeField, Range(0f,1f), Tooltip("Необходимый для выигрыша процент закраски символа")]
        private float _freezingGameWinConditionValue = 0.9f;

        /// <summary>
        /// Brush size for the painting minigame, default 0.5; no range is enforced on it.
        /// </summary>
        [SerializeField, Tooltip("Размер кисти")]
        private float _brushSize = 0.5f;

        /// <summary>
        /// Per-character brush colours. All four default to Color.red, so every character paints in
        /// the same colour until the asset overrides them.
        /// </summary>
        [Tooltip("Цвет кисти для Алёнки")]
        [SerializeField]
        private Color _alyonkaColor = Color.red;

        [Tooltip("Цвет кисти для Снежки")]
        [SerializeField]
        private Color _sneshkaColor = Color.red;

        [Tooltip("Цвет кисти для Маши")]
        [SerializeField]
        private Color _mashaColor = Color.red;

        [Tooltip("Цвет кисти для Вари")]
        [SerializeField]
        private Color _varyaColor = Color.red;

        /// <summary>
        /// Length of the casting animation in the fire control minigame, default 5.5.
        /// </summary>
        [Header("Настройки миниигры типа \"Управление огнем\"")]
        [SerializeField, Tooltip("Длительность анимации кастования")]
        private float _fireControlRebornTime = 5.5f;

        /// <summary>
        /// Default 4, described by its tooltip as the number of times the fire revives.
        /// </summary>
        [SerializeField, Tooltip("Количество воскрешений огня")]
        private int _chokeFireHpBase = 4;

        /// <summary>
        /// The Header attribute is listed after Tooltip here, but that order does not change how
        /// the inspector shows the dance section header above this field. The note's movement speed
        /// defaults to 40.
        /// </summary>
        [SerializeField, Tooltip("Скорость движения ноты")]
        [Header("Настройки миниигры \"Танец\"")]
        private float danceButtonSpeed = 40;

        /// <summary>
        /// Number of times a note appears, default 4.
        /// </summary>
        [Tooltip("Количество появлений нот")]
        [SerializeField]
        private int danceHitPoint = 4;

        /// <summary>
        /// Animation names are plain strings with defaults "Pressed" and "ShowButton", so a
        /// misspelled name is not caught by the compiler.
        /// </summary>
        [Tooltip("Название анимации при нажатии на ноту")]
        [SerializeField]
        private string pressAnimation = "Pressed";

        [Tooltip("Название анимации при появлении ноты")]
        [SerializeField]
        private string showAnimation = "ShowButton";

        /// <summary>
        /// Delays before the note's animation (0.4) and its trail (0.8) are switched on.
        /// </summary>
        [SerializeField, Tooltip("Время включения анимации кнопки")]
        private float showAnimationTime = 0.4f;

        [SerializeField, Tooltip("Время включения траила кнопки")]
        private float showTrailTime = 0.8f;

        /// <summary>
        /// Despite having no minigame prefix, this FOV value sits under the dance header and pairs
        /// with _danceMinigameCameraFovTime. The talk, lever and hit sections each have their own
        /// value and time pair, all defaulting to 45 and 2.
        /// </summary>
        [SerializeField, Tooltip("Значение Fov для камеры в миниигре")]
        private float _minigameCameraFovValue = 45;
        [SerializeField, Tooltip("Время анимации Fov для камеры в миниигре")]
        private float _danceMinigameCameraFovTime = 2;

        [Header("Настройки миниигры типа \"Переговоры\"")]
        [SerializeField, Tooltip("Значение Fov для камеры в миниигре")]
        private float _talkMinigameCameraFovValue = 45;
        [SerializeField, Tooltip("Время анимации Fov для камеры в миниигре")]
        private float _talkMinigameCameraFovTime = 2;

        [Header("Настройки миниигры типа \"Рычаг\"")]
        [SerializeField, Tooltip("Значение Fov для камеры в миниигре")]
        private float _leverMinigameCameraFovValue = 45;
        [SerializeField, Tooltip("Время анимации Fov для камеры в миниигре")]
        private float _leverMinigameCameraFovTime = 2;

        /// <summary>
        /// Besides its FOV pair, the hit minigame stores a cooldown of 1 before a new hit may start
        /// and a target of 6 hits to win.
        /// </summary>
        [Header("Настройки миниигры типа \"Удар\"")]
        [SerializeField, Tooltip("Значение Fov для камеры в миниигре")]
        private float _hitMinigameCameraFovValue = 45;
        [SerializeField, Tooltip("Время анимации Fov для камеры в миниигре")]
        private float _hitMinigameCameraFovTime = 2;
        [SerializeField, Tooltip("Кулдаун перед началом нового удара")]
        private float _colddownAnimation = 1;
        [SerializeField, Tooltip("Количество ударов для победы")]
        private int _hitCount = 6;
        /// <summary>
        /// Wind speeds are entered as percents in 0..100, and their getters multiply by 0.01, so
        /// the default fill of 20 reads as 0.2 and the erase speed of 10 as 0.1.
        /// </summary>
        [SerializeField, Tooltip("Скорость заполнения символов в процентах"), Range(0f, 100f)]
        [Header("Настройки миниигры типа \"Ветер\"")]
        private float _windMinigameFillSpeed = 20;
        [SerializeField, Range(0f, 100f), Tooltip("Скорость отката заполнения символов в процентах")]
        private float _windMinigameEraseSpeed = 10;

        /// <summary>
        /// Start and end colours for the flight trail; both default to Color.blue, so the trail is
        /// a single colour until the asset sets them.
        /// </summary>
        [Tooltip("Цвет LineRendere")]
        [Header("Настройки миниигры типа \"Полет\"")]
        [SerializeField]
        private Color _flightColorTrailRenderTo = Color.blue;

        [Tooltip("Цвет LineRenderer")]
        [SerializeField]
        private Color _flightColorTrailRenderFrom = Color.blue;

        /// <summary>
        /// Light minigame speeds are percent per second in the inspector and fractions at runtime:
        /// the base of 5 reads as 0.05 and the maximum of 20 as 0.2 through the getters.
        /// </summary>
        [Tooltip("Стартовая скорость заполнения символов в процентах за секунду")]
        [SerializeField, Range(0f, 100f)]
        [Header("Настройки миниигры типа \"Свет-Тьма\"")]
        private float _lightMinigameBaseSpeed = 5;
        [Range(0f, 100f), Tooltip("Максимальная скорость заполнения символов в процентах за секунду")]
        [SerializeField]
        private float _lightMinigameMaxSpeed = 20;
        /// <summary>
        /// Stored as an int, so the Range slider only gives whole values from 0 to 100. Unlike the
        /// two speeds above, its getter returns it unscaled, in seconds according to its tooltip.
        /// </summary>
        [Range(0f, 100f), Tooltip("Время в секундах за которое скорость заполнения изменяется до максимальной")]
        [SerializeField]
        private int _lightMinigameAccelerationTime = 3;

        /// <summary>
        /// Distance the character travels before a minigame, limited to 0..100 and defaulting to
        /// 50. Its header ties it to the hurrying narrator sound, whose clips come from
        /// _narratorHurryUpSettings.
        /// </summary>
        [Header("Дистанция после которой включается звук поторамливающего диктора")]
        [Tooltip("Расстояние которое проезжает девочка до миниигры")]
        [SerializeField]
        [Range(0f, 100f)]
        private float _narratorMovementDistance = 50f;

        /// <summary>
        /// Bare file names, not paths. Their tooltips place the files in StreamingAssets, and the
        /// getters return the names unchanged.
        /// </summary>
        [Header("Настройки видео")]
        [SerializeField]
        [Tooltip("Файл интро видео находится в StreamingAssets")]
        private string introFileName = "PatrolQuest_intro.mp4";

        [Tooltip("Файл оутро видео находится в StreamingAssets")]
        [SerializeField]
        private string outroFileName = "PatrolQuest_outro.mp4";

        /// <summary>
        /// Default camera FOV of 50 and its animation time of 1; both fields carry the same tooltip
        /// text.
        /// </summary>
        [Tooltip("Стандартный Fov камеры")]
        [SerializeField]
        private float _characterCameraFovValue = 50;
        [Tooltip("Стандартный Fov камеры")]
        [SerializeField]
        private float _characterCameraFovTime = 1;

        /// <summary>
        /// Collection item IDs are grouped in this nested object. _newRankItemsAmount below,
        /// default 3, is the number of items that earns a new level according to its tooltip.
        /// </summary>
        [CustomHeader("Настройки коллекции", "Список ID элементов коллекции")]
        [SerializeField]
        private CollectionSettings _collectionSettings;

        [SerializeField, Tooltip("Выдавать новый уровень за такое количество предметов")]
        private int _newRankItemsAmount = 3;

        /// <summary>
        /// This field and _soundSettings are two instances of the same SoundSettings type. The
        /// first maps minigames to tutorial voice lines at the start, and the second maps them to
        /// voice lines at the finish.
        /// </summary>
        [CustomHeader("Настройки стартовой озвучки для мини-игр", "Список соответствия мини-игра - обучающая озвучка")]
        [SerializeField]
        private SoundSettings _tutorialSoundSettings;

        [CustomHeader("Настройки финальной озвучки для мини-игр", "Список соответствия мини-игра - озвучка в финале")]
        [SerializeField]
        private SoundSettings _soundSettings;

        /// <summary>
        /// Shares its type with _trackMusicSettings but holds a different mapping, task type to
        /// hurry-up narration, and is read through NarratorHurryUpSoundSettings.
        /// </summary>
        [CustomHeader("Настройки озвучки для поторапливающего диктора", "Список соответствия Тип задания - озвучка")]
        [SerializeField]
        private TrackMusicSettings _narratorHurryUpSettings;

        [CustomHeader("Настройки стартовых звуков для объектов мини-игры", "Список соответствия Название объекта мини-игры - озвучка")]
        [SerializeField]
        private MinigameObjectsSoundSettings _minigameObjectsSoundSettings;

        /// <summary>
        /// Win sounds are looked up by boss name through BossWinSoundSettings, which falls back to
        /// a generated name when no entry matches.
        /// </summary>
        [CustomHeader("Настройки озвучки победы над боссами", "Список соответствия Название босса - озвучка")]
        [SerializeField]
        private BossWinSoundSettings _bossFinishSoundSettings;

        /// <summary>
        /// This field and the next two reuse TrackCollectionSettings for different per-track
        /// mappings: driving sounds, narration for the first entry to a track, and narration for
        /// task button presses.
        /// </summary>
        [CustomHeader("Настройки звуков езды по трассам", "Список соответствия Трасса - Звук")]
        [SerializeField]
        private TrackCollectionSettings _trackScrollSoundSettings;

        [CustomHeader("Настройки озвучки первого входа на трассу", "Список соответствия Трасса - Название префаба")]
        [SerializeField]
        private TrackCollectionSettings _trackIntroductionSoundSettings;

        [CustomHeader("Настройки озвучки нажатия на кнопки тасков", "Список соответствия Трасса - Название префаба")]
        [SerializeField]
        private TrackCollectionSettings _taskButtonSoundSettings;

        [CustomHeader("Настройки озвучки появления персонажей", "Список соответствия ТипПерсонажа - Название префаба")]
        [SerializeField]
        private CharacterTypeSoundSettings _characterTypeSoundSettings;

        /// <summary>
        /// Plain list addressed by position: according to its header, each index holds the sound
        /// prefab name for entering the task with that sequence number.
        /// </summary>
        [CustomHeader("Настройки озвучки входа на задание", "Список соответствия порядковый номер - Название префаба")]
        [SerializeField]
        private List<string> _taskStartSoundSettings;

        /// <summary>
        /// Name of the main soundtrack, kept as a string rather than an audio clip reference.
        /// </summary>
        [CustomHeader("Основной саундтрек игры", "Основной саундтрек игры")]
        [SerializeField]
        private string _mainMusic;

        [CustomHeader("Настройки музыки для мини-игр", "Список соответствия мини-игра - музыка")]
        [SerializeField]
        private MinigameMusicSettings _minigameMusicSettings;

        [CustomHeader("Музыка по типам миссий", "Соответствие префабов Тип трассы - название")]
        [SerializeField]
        private TrackMusicSettings _trackMusicSettings;

        /// <summary>
        /// Default 8; the CustomHeader tooltip describes it as the number of columns in the loading
        /// grid.
        /// </summary>
        [CustomHeader("Настройки загрузки", "количество столбцов в сетке загрузки")]
        [SerializeField]
        private int _loadingElementRowCount = 8;

        /// <summary>
        /// Cell offset value with a default of 0.01; its tooltip calls it a percentage.
        /// </summary>
        [SerializeField, Tooltip("Процент смещения ячейки")]
        private float _fixPositionValue = 0.01f;

        /// <summary>
        /// Slow and fast durations for collapsing a cell, defaults 2 and 0.5. Both fields carry the
        /// same tooltip text, so only their names tell them apart.
        /// </summary>
        [SerializeField, Tooltip("Медленное время сворачивания ячейки")]
        private float _slowlyTime = 2;

        [SerializeField, Tooltip("Медленное время сворачивания ячейки")]
        private float _fastTime = 0.5f;

        /// <summary>
        /// Length of the final boss scene, default 3.
        /// </summary>
        [SerializeField, Tooltip("Длительность финальной сцены с боссом")]
        private float _bossTimeFinal = 3;
        #endregion configs

        #region getters
        /// <summary>
        /// Each property below is get-only and returns its field. The exceptions are the clamped
        /// freezing threshold and the four percent-scaled wind and light speeds.
        /// </summary>
        public bool IsParentalControllingBanner
        {
            get
            {
                return _isParentalControllingBanner;
            }
        }

        public int TargetFrameRate
        {
            get
            {
                return _targetFrameRate;
            }
        }

        public LogoManagerSettings LogoManagerSettings
        {
            get
            {
                return _logoManagerSettings;
            }
        }

        public LocationsSettings LocationsSettings
        {
            get
            {
                return _locationsSettings;
            }
        }

        /// <summary>
        /// Returns the serialized list object itself, so adding or removing entries through it
        /// changes what every other reader of this config sees; copy it before changing it locally.
        /// </summary>
        public List<CharacterTypes> StartCharacters
        {
            get
            {
                return _startCharacters;
            }
        }

        public int RatingRequestLevelID
        {
            get
            {
                return _ratingRequestLevelID;
            }
        }

        public float NewRankDisplayTime
        {
            get
            {
                return _newRankDisplayTime;
            }
        }

        public float RankChangeFXDelayTime
        {
            get
            {
                return _rankChangeFXDelayTime;
            }
        }

        public float CharacterSelectionWindowAudioDelay
        {
            get
            {
                return _characterSelectionWindowAudioDelay;
            }
        }

        public float MapRotationTime
        {
            get
            {
                return _mapRotationTime;
            }
        }

        public float MapRiseTime
        {
            get
            {
                return _mapRiseTime;
            }
        }

        public float MapSetTime
        {
            get
            {
                return _mapSetTime;
            }
        }

        public float MapTimeToCharacterSelectionWindow
        {
            get
            {
                return _mapTimeToCharacterSelectionWindow;
            }
        }

        public float MapTimeToCameraAnimation
        {
            get
            {
                return _mapTimeToCameraAnimation;
            }
        }

        public float MapCameraAnimationTime
        {
            get
            {
                return _mapCameraAnimationTime;
            }
        }

        public float MapBackgroundAnimationTime
        {
            get
            {
                return _mapBackgroundAnimationTime;
            }
        }

        public int ParentalControlUnlockTime
        {
            get
            {
                return _parentalControlUnlockTime;
            }
        }

        public float MinigameTriggerAdditionalOffset
        {
            get
            {
                return _minigameTriggerAdditionalOffset;
            }
        }

        public int SegmentsBetweenMinigames
        {
            get
            {
                return _segmentsBetweenMinigames;
            }
        }

        public float GameCharacterSelectionWindowTime
        {
            get
            {
                return _gameCharacterSelectionWindowTime;
            }
        }

        public float TimeToPlayerSelection
        {
            get
            {
                return _timeToPlayerSelection;
            }
        }

        public float TimeToVictoryWindows
        {
            get
            {
                return _timeToVictoryWindows;
            }
        }

        public float MinigameSlowlyTime
        {
            get
            {
                return minigameSlowlyTime;
            }
        }

        public float ChaseExitTime
        {
            get
            {
                return chaseExitTime;
            }
        }

        public float ChaseFollowTime
        {
            get
            {
                return chaseFollowTime;
            }
        }

        public float FirstHelpStartDelay
        {
            get
            {
                return _firstHelpStartDelay;
            }
        }

        /// <summary>
        /// Clamp01 maps the stored value into 0..1: 0.9 stays 0.9, 1.3 becomes 1, and -0.2 becomes
        /// 0.
        /// </summary>
        public float FreezingGameWinConditionValue
        {
            get
            {
                return Mathf.Clamp01(_freezingGameWinConditionValue);
            }
        }

        public float BrushSize
        {
            get
            {
                return _brushSize;
            }
        }

        public Color AlyonkaColor
        {
            get
            {
                return _alyonkaColor;
            }
        }

        public Color SneshkaColor
        {
            get
            {
                return _sneshkaColor;
            }
        }

        public Color MashaColor
        {
            get
            {
                return _mashaColor;
            }
        }

        public Color VaryaColor
        {
            get
            {
                return _varyaColor;
            }
        }

        public float FireControlRebornTime
        {
            get
            {
                return _fireControlRebornTime;
            }
        }

        public int ChokeFireHpBase
        {
            get
            {
                return _chokeFireHpBase;
            }
        }

        public float DanceButtonSpeed
        {
            get
            {
                return danceButtonSpeed;
            }
        }

        public int DanceHitPoint
        {
            get
            {
                return danceHitPoint;
            }
        }

        public string PressAnimation
        {
            get
            {
                return pressAnimation;
            }
        }

        public string ShowAnimation
        {
            get
            {
                return showAnimation;
            }
        }

        public float ShowAnimationTime
        {
            get
            {
                return showAnimationTime;
            }
        }

        public float ShowTrailTime
        {
            get
            {
                return showTrailTime;
            }
        }

        public float MinigameCameraFovValue
        {
            get
            {
                return _minigameCameraFovValue;
            }
        }

        public float DanceMinigameCameraFovTime
        {
            get
            {
                return _danceMinigameCameraFovTime;
            }
        }

        public float TalkMinigameCameraFovValue
        {
            get
            {
                return _talkMinigameCameraFovValue;
            }
        }

        public float TalkMinigameCameraFovTime
        {
            get
            {
                return _talkMinigameCameraFovTime;
            }
        }

        public float LeverMinigameCameraFovValue
        {
            get
            {
                return _leverMinigameCameraFovValue;
            }
        }

        public float LeverMinigameCameraFovTime
        {
            get
            {
                return _leverMinigameCameraFovTime;
            }
        }

        public float HitMinigameCameraFovValue
        {
            get
            {
                return _hitMinigameCameraFovValue;
            }
        }

        public float HitMinigameCameraFovTime
        {
            get
            {
                return _hitMinigameCameraFovTime;
            }
        }

        public float ColddownAnimation
        {
            get
            {
                return _colddownAnimation;
            }
        }

        public int HitCount
        {
            get
            {
                return _hitCount;
            }
        }

        /// <summary>
        /// Converts the inspector percent to a fraction on every read: the default 20 becomes 0.2,
        /// and the full 0..100 range maps to 0..1.
        /// </summary>
        public float WindMinigameFillSpeed
        {
            get
            {
                return _windMinigameFillSpeed * 0.01f;
            }
        }

        /// <summary>
        /// Scaled the same way as the fill speed, so the default 10 becomes 0.1.
        /// </summary>
        public float WindMinigameEraseSpeed
        {
            get
            {
                return _windMinigameEraseSpeed * 0.01f;
            }
        }


        public Color FlightColorTrailRenderTo
        {
            get
            {
                return _flightColorTrailRenderTo;
            }
        }

        public Color FlightColorTrailRenderFrom
        {
            get
            {
                return _flightColorTrailRenderFrom;
            }
        }

        /// <summary>
        /// Turns percent per second into a fraction per second: the default 5 becomes 0.05.
        /// </summary>
        public float LightMinigameBaseSpeed
        {
            get
            {
                return _lightMinigameBaseSpeed * 0.01f;
            }
        }

        /// <summary>
        /// Scaled the same way, so the default 20 becomes 0.2; with defaults the base and maximum
        /// fractions are 0.05 and 0.2.
        /// </summary>
        public float LightMinigameMaxSpeed
        {
            get
            {
                return _lightMinigameMaxSpeed * 0.01f;
            }
        }

        /// <summary>
        /// Returned unscaled as a whole number, default 3.
        /// </summary>
        public int LightMinigameAccelerationTime
        {
            get
            {
                return _lightMinigameAccelerationTime;
            }
        }

        public MinigameHelpSettings MinigameHelpSettings
        {
            get
            {
                return _minigameHelpSettings;
            }
        }

        public CollectionSettings CollectionSettings
        {
            get
            {
                return _collectionSettings;
            }
        }

        public SoundSettings TutorialSoundSettings
        {
            get
            {
                return _tutorialSoundSettings;
            }
        }

        public SoundSettings SoundSettings
        {
            get
            {
                return _soundSettings;
            }
        }

        public float NarratorMovementDistance
        {
            get
            {
                return _narratorMovementDistance;
            }
        }

        /// <summary>
        /// Named differently from its field _narratorHurryUpSettings but returns that same field.
        /// </summary>
        public TrackMusicSettings NarratorHurryUpSoundSettings
        {
            get
            {
                return _narratorHurryUpSettings;
            }
        }

        public MinigameObjectsSoundSettings MinigameObjectsSoundSettings
        {
            get
            {
                return _minigameObjectsSoundSettings;
            }
        }

        public BossWinSoundSettings BossFinishSoundSettings
        {
            get
            {
                return _bossFinishSoundSettings;
            }
        }

        public TrackCollectionSettings TrackScrollSoundSettings
        {
            get
            {
                return _trackScrollSoundSettings;
            }
        }

        public TrackCollectionSettings TrackIntroductionSoundSettings
        {
            get
            {
                return _trackIntroductionSoundSettings;
            }
        }

        public TrackCollectionSettings TaskButtonSoundSettings
        {
            get
            {
                return _taskButtonSoundSettings;
            }
        }

        public CharacterTypeSoundSettings CharacterTypeSoundSettings
        {
            get
            {
                return _characterTypeSoundSettings;
            }
        }

        /// <summary>
        /// Returns the list object itself. It can be empty if the asset defines no entries, and
        /// indexing past its end throws ArgumentOutOfRangeException.
        /// </summary>
        public List<string> TaskStartSoundSettings
        {
            get
            {
                return _taskStartSoundSettings;
            }
        }

        public string MainMusic
        {
            get
            {
                return _mainMusic;
            }
        }

        public MinigameMusicSettings MinigameMusicSettings
        {
            get
            {
                return _minigameMusicSettings;
            }
        }

        public TrackMusicSettings TrackMusicSettings
        {
            get
            {
                return _trackMusicSettings;
            }
        }

        /// <summary>
        /// Returns only the file name, default "PatrolQuest_intro.mp4", with no folder prepended;
        /// OutroFileName below behaves the same.
        /// </summary>
        public string IntroFileName
        {
            get
            {
                return introFileName;
            }
        }

        public string OutroFileName
        {
            get
            {
                return outroFileName;
            }
        }

        public float CharacterCameraFovValue
        {
            get
            {
                return _characterCameraFovValue;
            }
        }

        public float CharacterCameraFovTime
        {
            get
            {
                return _characterCameraFovTime;
            }
        }

        public int NewRankItemsAmount
        {
            get
            {
                return _newRankItemsAmount;
            }
        }

        public int LoadingElementRowCount
        {
            get
            {
                return _loadingElementRowCount;
            }
        }

        public float FixPositionValue
        {
            get
            {
                return _fixPositionValue;
            }
        }

        public float SlowlyTime
        {
            get
            {
                return _slowlyTime;
            }
        }

        public float FastTime
        {
            get
            {
                return _fastTime;
            }
        }

        public float BossTimeFinal
        {
            get
            {
                return _bossTimeFinal;
            }
        }
        #endregion
    }
}
