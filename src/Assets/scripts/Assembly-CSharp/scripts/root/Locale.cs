public enum Locale
{
    NotSet = 0, //PlayerPrefs.GetInt answers 0 on a fresh install
    En,
    Ru
}
