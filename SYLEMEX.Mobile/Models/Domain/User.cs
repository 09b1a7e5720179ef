/*
 * Employee identity. The two computed names join the parts in opposite orders, so LastName "B" and
 * FirstName "A" give "B, A" and "A B".
 */
namespace SYLEMEX.Mobile.Models.Domain
{
    public class User
    {
        public int Id { get; set; }
        public string EmployeeCode { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string FullNameLastFirst => LastName + ", " + FirstName;
        public string FullNameFirstLast => FirstName + " " + LastName;
    }
}
