-- The site's database (PostgreSQL), running the code's own SQL Server-style SQL.
-- The code joins text with +, as SQL Server does.
CREATE OPERATOR + (LEFTARG = text, RIGHTARG = text, FUNCTION = textcat);
