namespace LanmeTia.Billing
{
}
