/// <summary>
/// Empty KXUI subclass that the list-item UI classes derive from.
/// </summary>
public class KXItemUI : KXUI
{
	//这个类用于作为item类的模板
	public KXItemUI ()
	{
		
	}
}
