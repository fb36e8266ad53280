/// <summary>
/// Event source named by GameConstants' EventComponentDelegate; the delegate has no users yet, so
/// the event carries nothing.
/// </summary>
public class EventComponent
{
	public class Event
	{
	}
}
