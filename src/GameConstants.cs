/// <summary>
/// Declares shared enums and one delegate: audio cue kinds, context, frame and modal identifiers,
/// two state sets for the main game and for a village match, and operation result codes.
/// </summary>
public enum GameAudioType
{
    GameMusic,
    Error,
    Click,
    Click2,
    VillageMusic,
    ProductSell,
    Versus,
    ProduceConfirm,
    Event,
    Hero_Click,
    Spell,
    Success,
    Failure
}



public enum ContextType
{
    /// <summary>
    /// None = -1 marks the absence of a context; the real kinds count up from 0.
    /// </summary>
    None = -1,
    Extractor = 0,
    Factory = 1,
    Text = 2
}

/// <summary>
/// Callback type for handlers that receive an EventComponent.Event.
/// </summary>
public delegate void EventComponentDelegate(EventComponent.Event p_event);




public enum FrameType
{
    Setting = 0,
    Library = 1,
    LevelMap = 2
}

public enum ModalType
{
    Alert = 0,
    Dialog = 1,
    Build = 2,
    Storage = 3,
    Factory = 4,
    Settings = 5,
    CrystalBall = 6,
    VillageScout = 7,
    VillageSpell = 8,
    VillageProduct = 9,
    VillageGameStore = 10,
    VillageGameSpell = 11,
    GamePause = 12,
    Library = 13,
    Ranking = 14,
    Name = 15,
    VillageEvent = 16,
    Story = 17
}

public enum GameState
{
    Idle,
    GameStart,
    GamePause,
    GameUpdate,
    BuildPreviewStart,
    BuildPreviewUpdate,
    BuildPreviewCancel,
    BuildPreviewAccept
}



public enum VillageGameState
{
    Idle,
    GameStart,
    RoundPreStart,
    RoundStart,
    RoundEnd,
    RoundReady,
    TheaterTime,
    GameUpdate,
    EnemyTurn,
    GameAbort,
    GameComplete
}


public enum OperationResult
{
    /// <summary>
    /// None = -1 sits below Success = 0, and every failure reason has a positive value.
    /// </summary>
    None = -1,
    Success = 0,
    NotEnoughMoney = 1,
    NotEnoughMana = 2,
    NotEnoughLevel = 3,
    NotEnoughResources = 4
}
