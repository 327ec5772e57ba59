/// <summary>
/// The twelve zodiac signs in traditional order, Aries first at zero.
/// </summary>
internal enum Horoscope {
    Aries,
    Taurus,
    Gemini,
    Cancer,
    Leo,
    Virgo,
    Libra,
    Scorpio,
    Sagittarius,
    Capricorn,
    Aquarius,
    Pisces
}
