/// <summary>
/// Holds a coin offer's price, added quantity and extra quantity; the constructor sets all three
/// and the properties can change them.
/// </summary>
public class Coin
{
	public Coin(int price, int addQty, int subjoinQty)
	{
		this.price = price;
		this.addQty = addQty;
		this.subjoinQty = subjoinQty;
	}
	
	private int price;
	private int addQty;
	private int subjoinQty;

	public int Price{
		get{return price;}
		set{price = value;}
	}

	public int AddQty{
		get{return addQty;}
		set{addQty = value;}
	}

	public int SubjoinQty{
		get{return subjoinQty;}
		set{subjoinQty = value;}
	}
	
	public void Exchange(){

	}
}
