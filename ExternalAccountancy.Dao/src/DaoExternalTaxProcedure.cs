/*
 * Plain data record for an external tax procedure, with component-model attributes shaping how
 * bound UI controls display it.
 */
using System.ComponentModel;

namespace ExternalAccountancy.Dao;

public class DaoExternalTaxProcedure
{
    private int id;
    private string code;
    private string shortDecription;
    private int position;
    
    [Browsable(false)]
    public int Id { get => id;set => id = value; }
    [DisplayName("Oznaczenie")]
    public string Code { get => code; set => code = value; }
    [DisplayName("Opis skrócony")]
    public string ShortDecription { get => shortDecription; set => shortDecription = value; }
    [Browsable(false)]
    public int Position { get => position; set => position = value; }
}
