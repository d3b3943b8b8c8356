/*
 * Represents money as gold, silver and bronze at 100 bronze to a silver and 100 silver to a gold.
 * Arithmetic and comparison convert both sides to one bronze total, so 1 gold, 2 silver and 3
 * bronze counts as 10203, and ConvertAndRedistribute splits a total back into the three parts.
 * Addition never goes below zero, and subtraction is built from negation plus addition.
 */
using System;

[Serializable]
public class Currency
{
    public int gold { get; private set; }
    // Silver has 2 digits max
    public int silver { get; private set; }
    // Bronze has 2 digits max
    public int bronze { get; private set; }

    // Set value to 0 on initialization
    public Currency()
    {
        gold = 0;
        silver = 0;
        bronze = 0;
    }

    public Currency(int gold, int silver, int bronze)
    {
        this.gold = gold;
        this.silver = silver;
        this.bronze = bronze;

        ConvertAndRedistribute();
    }

    public void Clear()
    {
        gold = 0;
        silver = 0;
        bronze = 0;
    }

    /// <summary>
    /// Will convert any Bronze/Silver count >= 100 to its next currency
    /// </summary>
    private void ConvertAndRedistribute()
    {
        // Math.DivRem truncates toward zero, so negative amounts keep their sign in each part:
        // -250 bronze becomes -2 silver and -50 bronze.
        silver += Math.DivRem(bronze, 100, out int tempBronze);
        bronze = tempBronze;
        gold += Math.DivRem(silver, 100, out int tempSilver);
        silver = tempSilver;
    }

    #region Param One And Methods
    public static Currency operator +(Currency a)
    {
        return a;
    }
    public static Currency operator -(Currency a)
    {
        Currency c = new Currency
        {
            gold = -a.gold,
            silver = -a.silver,
            bronze = -a.bronze,
        };
        c.ConvertAndRedistribute();
        return c;
    }
    #endregion

    #region Param Two And Methods
    public static Currency operator +(Currency a, Currency b)
    {
        Currency c = new Currency();

        int va = a.gold * 100 * 100 + a.silver * 100 + a.bronze;
        int vb = b.gold * 100 * 100 + b.silver * 100 + b.bronze;
        // Clamped at zero: 15000 (1 gold 50 silver) minus 7520 gives 7480, which splits into 74
        // silver and 80 bronze, but 7520 minus 15000 gives zero.
        c.bronze = Math.Max(0, va + vb);

        c.ConvertAndRedistribute();
        return c;
    }

    public static Currency operator -(Currency a, Currency b)
    {
        return a + (-b);
    }

    public static bool operator >(Currency a, Currency b)
    {
        int va = a.gold * 100 * 100 + a.silver * 100 + a.bronze;
        int vb = b.gold * 100 * 100 + b.silver * 100 + b.bronze;

        return va > vb;
    }

    public static bool operator <(Currency a, Currency b)
    {
        return b > a;
    }

    public static bool operator ==(Currency a, Currency b)
    {
        // Two nulls are equal and a single null is unequal; otherwise only the bronze totals are
        // compared.
        if (a is null)
        {
            return b is null;
        }
        if (b is null)
        {
            return a is null;
        }

        int at, bt;

        at = a.gold * 100 * 100 + a.silver * 100 + a.bronze;
        bt = b.gold * 100 * 100 + b.silver * 100 + b.bronze;

        return at.Equals(bt);
    }

    public static bool operator !=(Currency a, Currency b)
    {
        return !(a == b);
    }

    public static bool operator <=(Currency a, Currency b)
    {
        return a == b || a < b;
    }

    public static bool operator >=(Currency a, Currency b)
    {
        return a == b || a > b;
    }
    #endregion

    public override bool Equals(object o)
    {
        if (o == null)
        {
            return false;
        }

        if ((object)this == o)
        {
            return true;
        }

        if (o.GetType() != GetType())
        {
            return false;
        }

        return this == (Currency)o;
    }

    public override int GetHashCode()
    {
        // Hashes the same bronze total that == compares, so equal amounts hash alike.
        return (gold * 100 * 100 + silver * 100 + bronze).GetHashCode();
    }
}
