/// <summary>
/// None comes first, so default(Ico) is None.
/// </summary>
enum Ico
{
    None,
    Server, Syringe, Gamepad, Gm, Folder, Terminal, Play, Chevron, Stop,
    Objects, Shield, Bolt, Car, Users
}
