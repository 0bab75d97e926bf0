namespace ValleRo
{
}
