namespace LanmeTia
{
}
