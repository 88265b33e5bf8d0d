/// <summary>
/// Tutorial book sections; None is zero and the default, Acknowledgements is ten.
/// </summary>
public enum TutorialBookSectionType
{
    None, Introduction, Prologue, UserInterface, UnitControl, Buildings, Heroes, Enemies, Lord, NeutralCamps, Acknowledgements
}
