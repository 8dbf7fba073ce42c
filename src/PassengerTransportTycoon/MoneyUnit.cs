/*
 * Names the unit labels for money amounts, ordered from N up through ZZ.
 */
namespace PassengerTransportTycoon {
    public enum MoneyUnit {
        /// <summary>
        /// Members take implicit integer values from zero upward, so inserting or reordering shifts
        /// every later member's value.
        /// </summary>
        N,
        K,
        M,
        B,
        T,
        Quad,
        Quint,
        Sext,
        Sept,
        Oct,
        Non,
        Dec,
        Und,
        Duod,
        Tred,
        Quat,
        Quind,
        Sexd,
        Septe,
        Octo,
        Nov,
        V,
        RR,
        SS,
        TT,
        UU,
        VV,
        WW,
        XX,
        YY,
        ZZ,
    }
}
