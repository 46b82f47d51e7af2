/*
 * Integration tests for the own-profile screen and for staff and student records, checked through
 * HTTP answers, the database and the log of the local mail server. Fixture reseeds fixed-id lookup
 * rows, a seed teacher and a seed student, and clears t1T and t1S records and logins; all staff
 * and student tests then act as t1hr. Form builds the multipart body the screens send, with a
 * token taken from a page, and HrSave fetches a form page and posts staff fields with that page's
 * token. Mail and MailedPassword read the newest message for an address from .run/mail.log, so the
 * login tests sign in with the password the site mailed. The tests check that changes need a POST
 * carrying the page's token, that passwords are stored as SHA-256, that duplicates are refused,
 * that creates make logins, and that lists are paged.
 */
using System.Text.RegularExpressions;

namespace IUMS.Tests
{
    // MyProfile, Hrpersonalinfo, Stdpersonalinfo and the rules they rest on (logins, mails, duplicate checks).
    public class ProfileStaffStudentTests
    {
        static void Fixture()
        {
            Site.Sql(@"DELETE FROM MASTER_FACULTY WHERE ID=1001; INSERT INTO MASTER_FACULTY (ID,FACULTY_NAME,STATUS) VALUES (1001,'t1 Faculty',1);
DELETE FROM MASTER_DEPARTMENT WHERE ID IN (1001,1002); INSERT INTO MASTER_DEPARTMENT (ID,DEPARTMENT_NAME,STATUS,FACULTY_ID) VALUES (1001,'t1 Physics',1,1001),(1002,'t1 Chemistry',1,1001);
DELETE FROM HR_DESIGNATION WHERE ID=1001; INSERT INTO HR_DESIGNATION VALUES (1001,'t1 Lecturer','1');
DELETE FROM HR_EMPLOYEE_TYPE WHERE ID=1001; INSERT INTO HR_EMPLOYEE_TYPE VALUES (1001,'t1 Teacher');
DELETE FROM MASTER_ACADEMIC_PROGRAM WHERE ID=1001; INSERT INTO MASTER_ACADEMIC_PROGRAM VALUES (1001,'t1 BSc Physics',1001,1001);
DELETE FROM MASTER_APPLICANT_SESSION WHERE ID=1001; INSERT INTO MASTER_APPLICANT_SESSION VALUES (1001,2024);
DELETE FROM HR_PERSONALINFO WHERE ID=1001 OR EMPLOYEE_ID LIKE 't1T%'; DELETE FROM USERS WHERE USERNAME LIKE 't1T%' OR USERNAME LIKE 't1S%';
INSERT INTO HR_PERSONALINFO (ID,EMPLOYEE_ID,EMPLOYEE_NAME,FACULTY,DEPARTMENT,MOBILE,EMAIL) VALUES (1001,'t1E001','t1 Seed Teacher',1001,1001,'01710001001','t1e001@test.local');
DELETE FROM ACADEMIC_STUDENT_PERSONAL WHERE ID=1001 OR STUDENT_ID LIKE 't1S%';
INSERT INTO ACADEMIC_STUDENT_PERSONAL (ID,STUDENT_ID,FULL_NAME,STATUS) VALUES (1001,'t1S000','t1 Seed Student',1);");
            Site.User("t1hr", 1);
        }

        // The form as the screen's postForm sends it (FormData), with the page's antiforgery token when html is given.
        static MultipartFormDataContent Form(string html, params string[] kv)
        {
            // kv alternates names and values: Form(page, "A", "1", "B", "2") adds A=1 and B=2. An
            // odd-length kv throws at kv[i + 1].
            var form = new MultipartFormDataContent();
            // A null html leaves the token out, which is how the tests post without one.
            if (html != null) form.Add(new StringContent(Site.Token(html)), "__RequestVerificationToken");
            for (int i = 0; i < kv.Length; i += 2) form.Add(new StringContent(kv[i + 1]), kv[i]);
            return form;
        }

        static string HrSave(Site s, string url, string emp, string mobile, string email, string name = "t1 Teacher")
        {
            // The token comes from a Get of the same url that is posted to. Department 1002 (t1
            // Chemistry) belongs to faculty 1001. The raw response body is returned for the caller
            // to check.
            return s.Send(url, Form(s.Get(url), "EMPLOYEE_ID", emp, "EMPLOYEE_NAME", name, "EMPLOYEE_TYPE", "1001", "DESIGNATION", "1001",
                "FACULTY", "1001", "DEPARTMENT", "1002", "MOBILE", mobile, "EMAIL", email));
        }

        // The last mail the local SMTP server printed for this address (its stdout is .run/mail.log).
        static string Mail(string to)
        {
            // Walks up from the test binaries' folder until one holds .run/mail.log; if none does,
            // dir becomes null and the loop throws.
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, ".run", "mail.log"))) dir = dir.Parent;
            var log = File.ReadAllText(Path.Combine(dir.FullName, ".run", "mail.log"));
            // LastIndexOf takes the newest mail to the address, so mails from earlier runs or
            // steps are skipped. The text runs up to the next END MESSAGE; without one, IndexOf
            // returns -1, the length is negative and Substring throws.
            int at = log.LastIndexOf("<" + to + ">");
            Assert.True(at >= 0, "no mail to " + to);
            return log.Substring(at, log.IndexOf("END MESSAGE", at) - at);
        }

        static string MailedPassword(string to)
        {
            // Captures the text between Password:<b> and </b>, or an empty string if the mail has
            // none.
            return Regex.Match(Mail(to), "Password:<b>([^<]+)</b>").Groups[1].Value;
        }

        [Fact]
        public void MyProfile_shows_and_changes_own_profile()
        {
            Site.User("t1prof", 3, email: "t1prof@test.local");
            var s = Site.As("t1prof");
            var page = s.Get("/Myprofile/MyProfile");
            Assert.Contains("t1prof@test.local", page);
            Assert.Contains("/Myprofile/MyProfile/change_profile", page);
            Assert.Contains("/Myprofile/MyProfile/Changepassword", page);
            // A cross-site GET or a post without the page's token changes nothing.
            s.Http.GetAsync("/Myprofile/MyProfile/change_profile?FULL_NAME=t1+Other&MOBILE=01910001001&EMAIL=t1other@test.local").Wait();
            s.Http.PostAsync("/Myprofile/MyProfile/change_profile", Form(null, "FULL_NAME", "t1 Other", "MOBILE", "01910001001", "EMAIL", "t1other@test.local")).Wait();
            // Neither the GET nor the post without a token changed the name or the email.
            Assert.Equal("t1prof|t1prof@test.local", Site.Scalar("SELECT CONCAT_WS('|',FULL_NAME,EMAIL) FROM USERS WHERE USERNAME='t1prof'"));
            // With the page's token, the change is saved and the answer is the username as a JSON
            // string.
            Assert.Equal("\"t1prof\"", s.Send("/Myprofile/MyProfile/change_profile", Form(page, "FULL_NAME", "t1 Renamed", "MOBILE", "01910001000", "EMAIL", "t1prof2@test.local")));
            Assert.Equal("t1 Renamed|01910001000|t1prof2@test.local", Site.Scalar("SELECT CONCAT_WS('|',FULL_NAME,MOBILE,EMAIL) FROM USERS WHERE USERNAME='t1prof'"));
            Assert.Contains("t1 Renamed", s.Get("/Myprofile/MyProfile"));
            Assert.Contains("My log", s.Get("/Myprofile/MyProfile/Mylog"));
        }

        [Fact]
        public void Password_change_is_stored_hashed_mailed_and_logs_in()
        {
            Site.User("t1pw", 3, email: "t1pw@test.local");
            var s = Site.As("t1pw");
            var pass = Site.Unique("t1new");
            var page = s.Get("/Myprofile/MyProfile");
            // A cross-site GET, a post without the page's token and a wrong current password change nothing.
            s.Http.GetAsync("/Myprofile/MyProfile/Changepassword?PASSWORD=" + pass + "&CURRENT_PASSWORD=pass123&EMAIL=t1pw@test.local&USERNAME=t1pw").Wait();
            s.Http.PostAsync("/Myprofile/MyProfile/Changepassword", Form(null, "PASSWORD", pass, "CURRENT_PASSWORD", "pass123", "EMAIL", "t1pw@test.local", "USERNAME", "t1pw")).Wait();
            // A wrong current password answers false, and the stored hash below is still SHA-256
            // of pass123.
            Assert.Equal("false", s.Send("/Myprofile/MyProfile/Changepassword", Form(page, "PASSWORD", pass, "CURRENT_PASSWORD", "pass124", "EMAIL", "t1pw@test.local", "USERNAME", "t1pw")));
            Assert.Equal(1L, Site.Scalar("SELECT COUNT(*) FROM USERS WHERE USERNAME='t1pw' AND PASSWORD=SHA2('pass123',256)"));
            s.Send("/Myprofile/MyProfile/Changepassword", Form(page, "PASSWORD", pass, "CURRENT_PASSWORD", "pass123", "EMAIL", "t1pw@test.local", "USERNAME", "t1pw"));
            // With the right current password, the stored hash becomes SHA-256 of the new
            // password, and the mail carries that password in clear.
            Assert.Equal(1L, Site.Scalar("SELECT COUNT(*) FROM USERS WHERE USERNAME='t1pw' AND PASSWORD=SHA2(@p0,256)", pass));
            Assert.Contains("Change Password", Mail("t1pw@test.local"));
            Assert.Equal(pass, MailedPassword("t1pw@test.local"));
            // Site.As must log in with the new password, while the old password gives a page
            // without a Log out link.
            Site.As("t1pw", pass);
            Assert.DoesNotContain("Log out", new Site().Login("t1pw", "pass123"));
            // A login without an email address (as the seeded admin) changes its password too.
            Site.Sql("UPDATE USERS SET EMAIL=NULL WHERE USERNAME='t1pw'");
            // An empty EMAIL field is accepted, and the answer is again the username.
            Assert.Equal("\"t1pw\"", s.Send("/Myprofile/MyProfile/Changepassword", Form(s.Get("/Myprofile/MyProfile"), "PASSWORD", pass + "b", "CURRENT_PASSWORD", pass, "EMAIL", "", "USERNAME", "t1pw")));
            Site.As("t1pw", pass + "b");
        }

        [Fact]
        public void Hrpersonalinfo_search_add_edit_delete_and_lookups()
        {
            Fixture();
            var s = Site.As("t1hr");
            // Each lookup lists only the children of the given faculty or employee type.
            Assert.Contains("t1 Chemistry", s.Get("/Hrpersonalinfo/get_dept?FACULTY=1001"));
            Assert.Contains("t1 Lecturer", s.Get("/Hrpersonalinfo/get_designation?EMPLOYEE_TYPE=1001"));
            // A successful create answers the JSON string "true".
            Assert.Equal("\"true\"", HrSave(s, "/Hrpersonalinfo/Create", "t1T1", "01710001011", "t1t1@test.local"));
            Assert.Equal("\"true\"", HrSave(s, "/Hrpersonalinfo/Create", "t1T2", "01710001012", "t1t2@test.local"));
            var found = s.Get("/Hrpersonalinfo/check_emp_id?EMPLOYEE_ID=t1T1") + s.Get("/Hrpersonalinfo/check_emp_cell?MOBILE=01710001012");
            Assert.Contains("t1T1", found);
            Assert.Contains("t1T2", found);
            // The lookups answer the name the form shows, not the record.
            Assert.Contains("t1 Teacher", found);
            Assert.DoesNotContain("@test.local", found);
            Assert.DoesNotContain("PASSWORD", found);
            // An unknown mobile gives an empty body.
            Assert.Equal("", s.Get("/Hrpersonalinfo/check_emp_cell?MOBILE=01700000000"));

            // Searching faculty 1001, department 1002 and the name finds both new teachers but not
            // the seed teacher, who is in department 1001.
            var list = s.Get("/Hrpersonalinfo?FACULTY=1001&DEPARTMENT=1002&EMPLOYEE_NAME=t1+Teacher");
            Assert.Contains("t1T1", list);
            Assert.Contains("t1T2", list);
            Assert.Contains("t1 Lecturer", list);
            Assert.DoesNotContain("t1E001", list);
            Assert.DoesNotContain("t1T2", s.Get("/Hrpersonalinfo?EMPLOYEE_ID=t1T1"));
            // seq_1_to_51 is MariaDB's sequence table, giving 51 rows. Page 1 shows 50 and page
            // i=2 shows the remaining one.
            Site.Sql("INSERT INTO HR_PERSONALINFO (EMPLOYEE_ID, EMPLOYEE_NAME) SELECT CONCAT('t1TP', seq), 't1 Pager' FROM seq_1_to_51");
            Assert.Equal(50, Regex.Matches(s.Get("/Hrpersonalinfo?EMPLOYEE_NAME=t1+Pager"), "<td>t1TP").Count);
            Assert.Single(Regex.Matches(s.Get("/Hrpersonalinfo?EMPLOYEE_NAME=t1+Pager&i=2"), "<td>t1TP"));
            // The pager rows are removed so they cannot show up in later name searches.
            Site.Sql("DELETE FROM HR_PERSONALINFO WHERE EMPLOYEE_ID LIKE 't1TP%'");

            var id = Site.Scalar("SELECT ID FROM HR_PERSONALINFO WHERE EMPLOYEE_ID='t1T1'");
            Assert.Contains("t1t1@test.local", s.Get("/Hrpersonalinfo/Details/" + id));
            // The edit also updates the t1T1 login's name and email and mails the new address.
            Assert.Equal("\"true\"", HrSave(s, "/Hrpersonalinfo/Edit/" + id, "t1T1", "01710001011", "t1t1b@test.local", "t1 Edited"));
            Assert.Equal("t1 Edited|t1t1b@test.local", Site.Scalar("SELECT CONCAT_WS('|',FULL_NAME,EMAIL) FROM USERS WHERE USERNAME='t1T1'"));
            Assert.Contains("Upadte User Information", Mail("t1t1b@test.local"));
            s.Post("/Hrpersonalinfo/Delete/" + id, "/Hrpersonalinfo/Delete/" + id, new());
            Assert.Equal(0L, Site.Scalar("SELECT COUNT(*) FROM HR_PERSONALINFO WHERE ID=@p0", id));
        }

        [Fact]
        public void Hr_create_rejects_duplicate_employee_id_mobile_and_email()
        {
            Fixture();
            var s = Site.As("t1hr");
            // Each duplicate, whether employee id, mobile or email, gets its own message while the
            // other two fields are new.
            Assert.Contains("Employee ID Already Exist", HrSave(s, "/Hrpersonalinfo/Create", "t1E001", "01710001021", "t1t3@test.local"));
            Assert.Contains("Mobile No Already Exist", HrSave(s, "/Hrpersonalinfo/Create", "t1T3", "01710001001", "t1t3@test.local"));
            Assert.Contains("Email Address Already Exist", HrSave(s, "/Hrpersonalinfo/Create", "t1T3", "01710001021", "t1e001@test.local"));
            // None of the three refused creates saved a row.
            Assert.Equal(0L, Site.Scalar("SELECT COUNT(*) FROM HR_PERSONALINFO WHERE EMPLOYEE_ID='t1T3' OR MOBILE='01710001021'"));
        }

        [Fact]
        public void Hr_and_student_create_make_logins()
        {
            Fixture();
            var s = Site.As("t1hr");
            // The staff create makes a login with role 3 and mails its password, which must then
            // log in.
            Assert.Equal("\"true\"", HrSave(s, "/Hrpersonalinfo/Create", "t1T4", "01710001041", "t1t4@test.local"));
            Assert.Contains("Add New User", Mail("t1t4@test.local"));
            Site.As("t1T4", MailedPassword("t1t4@test.local"));
            Assert.Equal(3m, Site.Scalar("SELECT ROLE_ID FROM USERS WHERE USERNAME='t1T4'"));

            s.Post("/Stdpersonalinfo/Create", "/Stdpersonalinfo/Create", new() { ["STUDENT_ID"] = "t1S4", ["FULL_NAME"] = "t1 Student Four", ["EMAIL"] = "t1s4@test.local", ["FACULTY_ID"] = "1001", ["DEPARTMENT_ID"] = "1001", ["PROGRAM_ID"] = "1001" });
            // The student's random password is mailed to the student's address, as the staff login's is.
            Assert.Equal("t1 Student Four|3|1001", Site.Scalar("SELECT CONCAT_WS('|',FULL_NAME,ROLE_ID,PROGRAM_ID) FROM USERS WHERE USERNAME='t1S4' AND LENGTH(PASSWORD)=64"));
            Assert.Contains("Add New User", Mail("t1s4@test.local"));
            Site.As("t1S4", MailedPassword("t1s4@test.local"));
        }

        [Fact]
        public void Stdpersonalinfo_search_add_edit_delete_and_lookups()
        {
            Fixture();
            var s = Site.As("t1hr");
            Assert.Contains("t1 Physics", s.Get("/Stdpersonalinfo/get_dept?FACULTY_ID=1001"));
            Assert.Contains("t1 BSc Physics", s.Get("/Stdpersonalinfo/get_programme?DEPARTMENT_ID=1001"));
            // Each student create answers with the list containing the new id.
            foreach (var n in new[] { "1", "2" })
                Assert.Contains("t1S" + n, s.Post("/Stdpersonalinfo/Create", "/Stdpersonalinfo/Create", new() { ["STUDENT_ID"] = "t1S" + n, ["FULL_NAME"] = "t1 Student " + n,
                    ["EMAIL"] = "t1s" + n + "@test.local", ["FACULTY_ID"] = "1001", ["DEPARTMENT_ID"] = "1001", ["PROGRAM_ID"] = "1001", ["SESSION_ID"] = "1001" }));
            var list = s.Get("/Stdpersonalinfo?FACULTY=1001&DEPARTMENT=1001&PROGRAM=1001&SESSION=1001");
            Assert.Contains("t1 Student 1", list);
            Assert.Contains("t1 Student 2", list);
            Assert.DoesNotContain("t1S2", s.Get("/Stdpersonalinfo?STUDENT_ID=t1S1"));
            // Session 1999 keeps these 101 rows apart from the others: page 1 shows 100 and page 2
            // shows one.
            Site.Sql("INSERT INTO ACADEMIC_STUDENT_PERSONAL (STUDENT_ID, SESSION_ID) SELECT CONCAT('t1SP', seq), 1999 FROM seq_1_to_101");
            Assert.Equal(100, Regex.Matches(s.Get("/Stdpersonalinfo?SESSION=1999"), "<td>t1SP").Count);
            Assert.Single(Regex.Matches(s.Get("/Stdpersonalinfo?SESSION=1999&i=2"), "<td>t1SP"));
            Site.Sql("DELETE FROM ACADEMIC_STUDENT_PERSONAL WHERE STUDENT_ID LIKE 't1SP%'");

            var id = Site.Scalar("SELECT ID FROM ACADEMIC_STUDENT_PERSONAL WHERE STUDENT_ID='t1S1'");
            Assert.Contains("t1s1@test.local", s.Get("/Stdpersonalinfo/Details/" + id));
            // The edit posts only some fields. The name and status read back below are the ones it
            // set.
            s.Post("/Stdpersonalinfo/Edit/" + id, "/Stdpersonalinfo/Edit/" + id, new() { ["ID"] = id.ToString(), ["STATUS"] = "1", ["STUDENT_ID"] = "t1S1", ["FULL_NAME"] = "t1 Edited Student", ["PROGRAM_ID"] = "1001" });
            Assert.Equal("t1 Edited Student|1", Site.Scalar("SELECT CONCAT_WS('|',FULL_NAME,STATUS) FROM ACADEMIC_STUDENT_PERSONAL WHERE ID=@p0", id));
            s.Post("/Stdpersonalinfo/Delete/" + id, "/Stdpersonalinfo/Delete/" + id, new());
            // Students are removed from the table on delete.
            Assert.Equal(0L, Site.Scalar("SELECT COUNT(*) FROM ACADEMIC_STUDENT_PERSONAL WHERE ID=@p0", id));
        }
    }
}
