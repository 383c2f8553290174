/*
 * Holds one enemy stat row as a plain float array tagged with the CSV name it came from; callers
 * index Values by column position.
 */
using UnityEngine;
using CsvHelper;
public class EnemyModel:CombatantUnit,IResolver {
    public EnemyModel()
    {

    }

    public EnemyModel(string csvName)
    {
        this.csvName = csvName;
    }

    private string csvName;

	/// <summary>
	/// ID,生命值,Auto攻击力系数,必杀技攻击力系数,防御值,暴击率,暴击伤害系数,运动速度系数,等级,护盾,必杀技次数,必杀技特效策略名称
	/// Auto攻击力系数如果=1，表示无系数
	/// </summary>
	public string CsvName {
		get {
			return csvName;
		}
		set {
			csvName = value;
		}
	}
 
    private float[] values;

    public float[] Values
    {
        get
        {
            return values;
        }
        set
        {
            values = value;
        }
    }

    public IResolver onLoadCsvToObject(string[] values)
    {
        // The new model copies csvName from the instance doing the parsing, so CsvName must be set
        // on that instance before rows are parsed.
        EnemyModel r = new EnemyModel(csvName);

        // A null or empty row yields a model whose Values stays null; otherwise every cell must
        // parse as a float with invariant culture.
        if (values != null && values.Length > 0)
        {
            r.values = new float[values.Length];
            int i = 0;
            foreach (string value in values)
            {
                r.values[i] = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
                i++;
            }

        }

        return r;

    }
}
