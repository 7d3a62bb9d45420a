/*
 * Holds bet records as plain data with no behaviour. betInfoModelList wraps an array of
 * betInfoModel so a whole list of records can be serialized or read as one object.
 */
using System;

[Serializable]
public class betInfoModelList
{
    /// <summary>
    /// Public so Unity's serializer includes it, with one element per bet record.
    /// </summary>
    public betInfoModel[] betInfoModels;
}
[Serializable]
public class betInfoModel
{
    public string btr_id;
    public string ur_id;
    public string bar_code;
    public string agent_id;
    public string stockage_id;
    public string distributer_id;
    public string admin_id;
    public string crdr;
    public string particuler;
    public string gp_id;
    public string gm_id;
    public string slote_id;
    public string draw_time;
    public string pred_game;
    /// <summary>
    /// Every field, including numeric ones such as point and balance, is stored as text, so callers
    /// must parse before doing arithmetic.
    /// </summary>
    public string point;
    public string balance;
    public string agent_comm;
    public string stockage_comm;
    public string distributer_comm;
    public string admin_comm;
    public string super_admin_comm;
    public string p_date;
    public string p_time;
    public string p_date_time;
    public string is_deleted;
    public string claim_status;

}
