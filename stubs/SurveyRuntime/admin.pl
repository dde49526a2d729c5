#!/usr/bin/perl
# Stands in for the admin module of the survey runtime (its CGI script on the web server): shows the
# study's respondents and their answers as survey.pl stored them in admin/STUDY.sqlite, tables
# STUDY_dataN (complete: sys_RespStatus 5, incomplete: 2). Answers the program's Get Data
# (CAccumulateCsvFiles): the login post (hid_page=advanced) gets a page naming each data table in a
# <span id="download_dataN_table"> and a hid_session; a post with that session and hid_page
# download_all (every data table) or download_dataN_table / download_clists_table gets the data as a
# CSV file. The local test server has no admin accounts, so any user name and password log in.
# Needs DBI and DBD::SQLite.
use strict;
use warnings;
use DBI;
use DBD::SQLite;
use File::Basename qw(dirname);
use File::Glob qw(:bsd_glob);

# The admin folder is the one STUDY_path.cgi beside the script names from it (an upload's, as ../admin/),
# else admin/ beside the script (the local test copy).
my $dir = dirname($ENV{SCRIPT_FILENAME} || $0);
my ($path) = map { open my $fh, '<', $_ or die "$_: $!\n"; scalar(<$fh>) // '' } glob("$dir/*_path.cgi");
my $admin = "$dir/" . (defined $path ? $path =~ s{/?\s*$}{}r : 'admin');
my ($qst) = glob("$admin/*_qst.cgi");
die "No questionnaire (*_qst.cgi) in $admin\n" unless $qst;
open my $fh, '<:raw', $qst or die "$qst: $!\n";
my ($study) = split /,/, scalar <$fh>;
close $fh;

sub esc { my ($s) = @_; $s = '' unless defined $s; $s =~ s/&/&amp;/g; $s =~ s/</&lt;/g; $s =~ s/>/&gt;/g; $s =~ s/"/&quot;/g; return $s; }
sub csv { my ($s) = @_; $s = '' unless defined $s; return $s =~ /[",\r\n]/ ? '"' . ($s =~ s/"/""/gr) . '"' : $s; }

my %in;
if (($ENV{REQUEST_METHOD} || '') eq 'POST' && $ENV{CONTENT_LENGTH}) {
    read(STDIN, my $body, $ENV{CONTENT_LENGTH});
    for (split /&/, $body) {
        my ($k, $v) = map { my $s = $_ // ''; $s =~ tr/+/ /; $s =~ s/%([0-9A-Fa-f]{2})/chr hex $1/ge; $s } split /=/, $_, 2;
        $in{$k} = $v;
    }
}
my $page = $in{hid_page} // '';

my $dbh = -e "$admin/$study.sqlite"
    ? DBI->connect("dbi:SQLite:dbname=$admin/$study.sqlite", '', '', { RaiseError => 1, sqlite_open_flags => DBD::SQLite::OPEN_READONLY() })
    : undef;
my @tables = $dbh ? sort { ($a =~ /(\d+)$/)[0] <=> ($b =~ /(\d+)$/)[0] }
    grep { /^\Q$study\E_data\d+$/ } @{ $dbh->selectcol_arrayref("SELECT name FROM sqlite_master WHERE type='table'") } : ();
my $session = "$admin/$study.session";

if ($page eq 'advanced') {
    my $id = join '', map { sprintf '%04x', int rand 65536 } 1 .. 8;
    open my $out, '>', $session or die "$session: $!\n";
    print $out $id;
    close $out;
    print "Content-Type: text/html; charset=utf-8\r\n\r\n<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>", esc($study),
        " - Admin Module</title></head><body>\n<form method=\"post\"><input type=\"hidden\" name=\"hid_session\" value=\"$id\">\n",
        (map { my ($n) = /(\d+)$/; "<span id=\"download_data${n}_table\">Download data table $n</span><br>\n" } @tables), "</form>\n</body></html>\n";
    exit 0;
}
if ($page =~ /^download_(all|data\d+_table|clists_table)$/) {
    my $part = $1;
    my $id = -e $session ? do { open my $sf, '<', $session or die "$session: $!\n"; <$sf> // '' } : '';
    unless (length $id && $id eq ($in{hid_session} // '')) {
        print "Status: 403 Forbidden\r\nContent-Type: text/plain\r\n\r\nPlease log in to the admin module first.\n";
        exit 0;
    }
    my $sql = $part eq 'all'
        ? 'SELECT * FROM ' . join(' LEFT JOIN ', map { "`$_`" . ($_ eq $tables[0] ? '' : " USING (sys_RespNum)") } @tables) . ' ORDER BY sys_RespNum'
        : $part eq 'clists_table' ? "SELECT * FROM `${study}_clists` ORDER BY sys_RespNum"
        : 'SELECT * FROM `' . $study . '_' . ($part =~ s/_table$//r) . '` ORDER BY sys_RespNum';
    my $sth = $dbh->prepare($sql);
    $sth->execute;
    my $file = "${study}_" . ($part eq 'all' ? 'data' : $part =~ s/_table$//r) . '.csv';
    print "Content-Type: application/octet-stream\r\nContent-Disposition: attachment; filename=\"$file\"\r\n\r\n";
    print join(',', map { csv($_) } @{ $sth->{NAME} }), "\r\n";
    while (my $row = $sth->fetchrow_arrayref) {
        print join(',', map { csv($_) } @$row), "\r\n";
    }
    exit 0;
}

my ($cols, $rows) = ([], []);
if ($dbh && @tables) {
    my $sth = $dbh->prepare("SELECT * FROM `$tables[0]` ORDER BY sys_RespNum");
    $sth->execute;
    ($cols, $rows) = ($sth->{NAME}, $sth->fetchall_arrayref);
}
my $complete = grep { ($_->[3] // 0) == 5 } @$rows;

print "Content-Type: text/html; charset=utf-8\r\n\r\n";
print "<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>", esc($study), " - Admin Module</title></head><body>\n";
print "<h1>", esc($study), "</h1>\n<p>Respondents: ", scalar(@$rows), " (complete: $complete, incomplete: ", @$rows - $complete, ")</p>\n";
print "<table border=\"1\"><tr>", (map { '<th>' . esc($_) . '</th>' } @$cols), "</tr>\n";
print "<tr>", (map { '<td>' . esc($_) . '</td>' } @$_), "</tr>\n" for @$rows;
print "</table>\n</body></html>\n";
