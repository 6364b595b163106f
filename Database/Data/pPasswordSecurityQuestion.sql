INSERT INTO pPasswordSecurityQuestion (Id, Question) VALUES (1, 'What is the name of your first school?')
INSERT INTO pPasswordSecurityQuestion (Id, Question) VALUES (2, 'In which city were you born?')
INSERT INTO pPasswordSecurityQuestion (Id, Question) VALUES (3, 'What was the name of your first pet?')
