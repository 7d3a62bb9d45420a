/*
 * Serializable draw result with its draw time, result and type as strings.
 */
using System;

[Serializable]
public class TotdayResultModel
{
    public string draw_time;
    public string result;
    public string res_type;
}
